/*
 * Builds the evidence message raised when no repeating row is found, carrying only pins and the
 * fixed development text. Neither constructor sets a context or adds a selection query.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_RepeatRowNotFoundMessage : EvidenceMessage
    {
        public CAC_RepeatRowNotFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RepeatRowNotFound, true)
        {

          // X becomes the pin id and Y the pin index, so (8, 1) is stored as (8, 1, null).
          BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
          DevelopmentMessage = "No repeating row found!";
        }

    
        public CAC_RepeatRowNotFoundMessage(IEnumerable<(uint? pinId, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RepeatRowNotFound, true)
        {
          // A null sequence clears the pin list. Otherwise each tuple is added as given.
          if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
          else { BackReferencePins.PinPositions.Clear(); }
          DevelopmentMessage = "No repeating row found!";
        }
    }
}
