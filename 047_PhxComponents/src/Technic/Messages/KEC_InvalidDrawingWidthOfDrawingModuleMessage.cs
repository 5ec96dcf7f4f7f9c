/*
 * Creates the KEC evidence message for a drawing module whose drawing width is not allowed,
 * passing true to the base. Unlike most messages here it takes no context and no selection
 * queries, only pins: either one position or a sequence of prebuilt tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidDrawingWidthOfDrawingModuleMessage : Infrastructure.EvidenceMessage
    {
        public KEC_InvalidDrawingWidthOfDrawingModuleMessage(Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidDrawingWidthOfDrawingModule, true)
        {
            // One pin from the position, with control data left default; X 6, Y 2 becomes (6, 2,
            // default).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"Unzulässige Zeichenbreite des Zeichenmoduls";
        }

        /// <summary>
        /// Tuples are added unchanged, so x may be null.
        /// </summary>
        public KEC_InvalidDrawingWidthOfDrawingModuleMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidDrawingWidthOfDrawingModule, true)
        {
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence empties the pin list instead of throwing.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Unzulässige Zeichenbreite des Zeichenmoduls";
        }
    }
}
