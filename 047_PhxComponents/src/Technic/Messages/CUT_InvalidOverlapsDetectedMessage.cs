/*
 * Builds the burn-in-shape evidence message for unconnected fabric pieces that can no longer be
 * knitted as multiple pieces. It takes no parameters for its text. It records only the weakly held
 * context, state-selection queries and pin back-references, with the pins coming from an optional
 * position, a required position or a tuple sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// The message if unconnected fabric pieces were identified that can no longer be knitted in multiple pieces.
    /// </summary>
    public sealed class CUT_InvalidOverlapsDetectedMessage : EvidenceMessage
    {
        /// <summary>
        /// Passes false as the third base argument, where the carriage-direction messages pass
        /// true.
        /// </summary>
        public CUT_InvalidOverlapsDetectedMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_InvalidOverlapsDetected, false)
        {
            // No position means no pin entry.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = $"Unconnected fabric pieces were identified that can no longer be knitted in multiple pieces.";
            // The weak reference lets the context be collected while the message still exists.
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CUT_InvalidOverlapsDetectedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_InvalidOverlapsDetected, false)
        {
            // Adds exactly one pin: X, Y and no control data kind.
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Unconnected fabric pieces were identified that can no longer be knitted in multiple pieces.";
            this.Context = new WeakReference<object>(context);
            // Queries are added in the list's order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CUT_InvalidOverlapsDetectedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_InvalidOverlapsDetected, false)
        {
            DevelopmentMessage = $"Unconnected fabric pieces were identified that can no longer be knitted in multiple pieces.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list; each tuple of a non-null one is appended in
            // order.
            if (pinPositions!= null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
