/*
 * Builds the PRE_RRStitchAndRacking precondition message, with false as the third base argument.
 * Its German text says an R-R stitch is present and the following row has a racking difference
 * greater than 2. Either constructor records the pins the finding refers to.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_RRStitchAndRackingMessage : EvidenceMessage
    {
        public PRE_RRStitchAndRackingMessage(Data.Position<uint> pinPosition) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_RRStitchAndRacking, false)
        {
            // The control-data kind is null because a plain position has none.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Es liegt eine R-R Nasche vor und die nachfolgende Reihe hat eine Versatzdifferenz > 2.";
        }
        public PRE_RRStitchAndRackingMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_RRStitchAndRacking, false)
        {
            // Supplied tuples are appended in order with their control-data kinds. A null argument
            // empties the pin list instead of failing.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = $"Es liegt eine R-R Nasche vor und die nachfolgende Reihe hat eine Versatzdifferenz > 2.";
        }
    }
}
