/*
 * Reports that no tile matches the required yarn carrier count for a module, as a KIO evidence
 * message with true as its last base argument. It combines the module-name parameter, which fills
 * the {0} placeholder and is also kept in Module, with a weakly held context, selection queries
 * and pins. There are three constructor shapes: one query with an optional pin, many queries with
 * one pin, and many queries with a pin sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_TileYcCountErrorMessage : EvidenceMessage
    {
        public KIO_TileYcCountErrorMessage(string Module, object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileYcCountError, true)
        {
            // The name is read before anything else, so a null Module fails before any other field
            // is set.
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // A null position adds no pin, leaving only the query as the back-reference.
            if (pinPosition.HasValue)
            {
                // The unwrapped position gets a null control flag, e.g. (10, 2) becomes (10, 2,
                // null).
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "{0}: No tile matches the required yarn carrier count";
            // Only a weak reference to the context is kept, so the message does not extend its
            // lifetime.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public KIO_TileYcCountErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileYcCountError, true)
        {
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // A non-nullable position means this overload always records one pin.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "{0}: No tile matches the required yarn carrier count";
            this.Context = new WeakReference<object>(context);
            // Each query is added in the order the sequence yields it.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public KIO_TileYcCountErrorMessage(string Module, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_TileYcCountError, true)
        {
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            this.DevelopmentMessage = "{0}: No tile matches the required yarn carrier count";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are copied with their control flags. A null sequence clears the pin list
            // instead of throwing.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
        public string Module { get; private set; }
    }
}
