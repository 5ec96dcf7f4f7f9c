/*
 * Builds the JBD evidence message for a pattern with no selection. It carries only pin back
 * references and no parameters, context or queries. The pin is either one position or a list of
 * tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class JBD_NoSelectionInPatternMessage : EvidenceMessage
    {
        public JBD_NoSelectionInPatternMessage(Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.JBD,
                JacquardBorderDesignMessageKind.JBD_NoSelectionInPattern, false)
        {
            // One pin is always added here, with its ControlDataKind left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Keine Selektion im Muster";
        }
        public JBD_NoSelectionInPatternMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.JBD,
                JacquardBorderDesignMessageKind.JBD_NoSelectionInPattern, false)
        {
            // With a null list the pin collection is cleared, so the message has no pins;
            // otherwise each tuple is added unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Keine Selektion im Muster";
        }
    }
}
