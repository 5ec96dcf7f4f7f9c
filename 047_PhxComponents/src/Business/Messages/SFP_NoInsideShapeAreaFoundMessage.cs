/*
 * Builds the SFP evidence message reported when no inside shape area is found. It carries only pin
 * back references, without parameters, context or selection queries. Its two constructors accept
 * either one pin or a list of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class SFP_NoInsideShapeAreaFoundMessage : EvidenceMessage
    {
        public SFP_NoInsideShapeAreaFoundMessage(Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.SFP,
                CreateShapeFromPatternMessageKind.SFP_NoInsideShapeAreaFound, false)
        {
            // Exactly one pin is added, with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "No inside shape area found.";
        }
        public SFP_NoInsideShapeAreaFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.SFP,
                CreateShapeFromPatternMessageKind.SFP_NoInsideShapeAreaFound, false)
        {
            // A null list clears the pin collection, so the message has no pins; a non-null list
            // is appended tuple by tuple, keeping each X and kind.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "No inside shape area found.";
        }
    }
}
