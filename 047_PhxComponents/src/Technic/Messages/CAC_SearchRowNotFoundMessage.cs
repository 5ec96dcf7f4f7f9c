/*
 * Builds the evidence message raised when no searching row is found, holding only pins and the
 * fixed development text. Neither constructor sets a context or adds selection queries.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_SearchRowNotFoundMessage : EvidenceMessage
    {
        public CAC_SearchRowNotFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_SearchRowNotFound, true)
        {

            // Position (4, 10) becomes pin id 4 and pin index 10 with a null control data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "No searching row found!";
        }


        public CAC_SearchRowNotFoundMessage(IEnumerable<(uint? pinId, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_SearchRowNotFound, true)
        {
            // Passing null clears the pins instead of adding any. Otherwise each tuple keeps its
            // control data kind.
            if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
            else { BackReferencePins.PinPositions.Clear(); }
            DevelopmentMessage = "No searching row found!";
        }
    }
}
