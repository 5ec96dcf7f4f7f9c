/*
 * Creates a PER evidence message of the Demo09 kind that carries only pin back-references and the
 * development text. Neither constructor sets Context or adds a selection query. Pins come either
 * from one position, stored as (X, Y, null), or from a tuple sequence copied as given.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo09_PinPositionInControlDataAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// Example: a position with X = 0 and Y = 12 yields the single entry (0, 12, null).
        /// </summary>
        public PER_Demo09_PinPositionInControlDataAreaMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo09_PinPositionInControlDataArea)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 9: Pin-Position in den Steuerspalten (dev)";
        }

        public PER_Demo09_PinPositionInControlDataAreaMessage(
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo09_PinPositionInControlDataArea)
        {
            // Non-null tuples are appended in order. If the sequence is null, the pin list is
            // cleared and the message has no pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "NFMK-Demo 9: Pin-Position in den Steuerspalten (dev)";
        }
    }
}
