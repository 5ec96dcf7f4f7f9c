/*
 * Produces a PER evidence message of the Demo11 kind that holds pin positions in the control-data
 * area and a development text, with no context and no selection queries. One constructor takes a
 * single position and stores it with a null ControlDataKind. The other copies a tuple sequence or
 * clears the pins when given null.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo11_PinPositionsInControlDataAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// The position's X and Y become the first two tuple elements. The third element is null.
        /// </summary>
        public PER_Demo11_PinPositionsInControlDataAreaMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo11_PinPositionsInControlDataArea)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 11: Pin-Positionen in den Steuerspalten (dev)";
        }

        public PER_Demo11_PinPositionsInControlDataAreaMessage(IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo11_PinPositionsInControlDataArea)
        {
            // Each tuple is appended unchanged. A null argument clears the pin list, so the
            // message carries no pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "NFMK-Demo 11: Pin-Positionen in den Steuerspalten (dev)";
        }
    }
}
