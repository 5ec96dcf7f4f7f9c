/*
 * Builds the burn-in-shape evidence message for overlapping fabric pieces. It has no text
 * parameters and only pin back-references, given either as one position or as a sequence of
 * tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// The message if a burn-in shape has overlaps in a 1x1 rib technic.
    /// </summary>
    public sealed class CUT_MtsOverlapsDetectedMessage : EvidenceMessage
    {
        public CUT_MtsOverlapsDetectedMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsOverlapsDetected, false)
        {
            // X and Y fill the first two tuple slots, and the control data kind stays null.
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Overlaps in fabric pieces detected";
        }

        public CUT_MtsOverlapsDetectedMessage(IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsOverlapsDetected, false)
        {
            // A null sequence clears the pin list; otherwise each tuple is appended in order.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            // The text is fixed, with no placeholders.
            DevelopmentMessage = $"Overlaps in fabric pieces detected";
        }
    }
}
