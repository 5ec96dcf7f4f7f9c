/*
 * Reports inconsistent data as a KIO evidence message with true as its last base argument. It has
 * the same three constructor shapes as the other context-bearing KIO messages: one query with an
 * optional pin, many queries with one pin, and many queries with a pin sequence. Each shape keeps
 * the context weakly and records the queries and pins in the inherited back-reference lists.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;
namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_InconsistentDataFoundMessage : EvidenceMessage
    {
        public KIO_InconsistentDataFoundMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_InconsistentDataFound, true)
        {
            // With no position, the message carries no pin back-reference at all.
            if (pinPosition.HasValue)
            {
                // The control flag slot is left null because a plain position has none. Position
                // (3, 7) is stored as (3, 7, null).
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Inconsistent data found. Please contact the DALRANIX Helpline.";
            // Only a weak reference is kept, so the message does not keep its context alive.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KIO_InconsistentDataFoundMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_InconsistentDataFound, true)
        {
            // The position is required here, so exactly one pin is always recorded.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Inconsistent data found. Please contact the DALRANIX Helpline.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KIO_InconsistentDataFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_InconsistentDataFound, true)
        {
            this.DevelopmentMessage = "Inconsistent data found. Please contact the DALRANIX Helpline.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Null pins are treated as "no pins", and the list is cleared. Otherwise each tuple is
            // appended with its own control flag.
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
