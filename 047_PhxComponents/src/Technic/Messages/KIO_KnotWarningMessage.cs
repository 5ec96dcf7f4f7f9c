/*
 * Warns that row offsets for knitting in and knots behave differently, so a marked position may
 * have moved. It is a KIO evidence message with false as its last base argument. Its three
 * constructors take one query with an optional pin, several queries with one pin, or several
 * queries with a pin sequence. Each holds the context weakly and records queries and pins in the
 * inherited back-reference lists.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_KnotWarningMessage : Infrastructure.EvidenceMessage
    {
        public KIO_KnotWarningMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KnotWarning, false)
        {
            // A missing position means no pin is added, and the warning then refers only to the
            // query.
            if (pinPosition.HasValue)
            {
                // The nullable position is unwrapped into a tuple with no control flag, so (5, 12)
                // becomes (5, 12, null).
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Modified behavior of row-offsets for knitting-in / knots! Marked position may got moved.";
            // A weak reference lets the context be collected independently of the message.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KIO_KnotWarningMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KnotWarning, false)
        {
            // This overload takes a non-nullable position and so always adds one pin.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Modified behavior of row-offsets for knitting-in / knots! Marked position may got moved.";
            this.Context = new WeakReference<object>(context);
            // Queries are appended one by one in the order the sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KIO_KnotWarningMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KnotWarning, false)
        {
            this.DevelopmentMessage = "Modified behavior of row-offsets for knitting-in / knots! Marked position may got moved.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Pin tuples are copied with their control flags. A null sequence clears the pin list.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

        }
    }
}
