/*
 * Produces the PRE_StitchLongTime precondition message, passing false to the base, whose German
 * text says the stitches have not been knitted for a long time. The affected pins come from a
 * single position or a sequence of tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_StitchLongTimeMessage : EvidenceMessage
    {
        public PRE_StitchLongTimeMessage(Data.Position<uint> pinPosition) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_StitchLongTime, false)
        {
            // The tuple's third element is null since no control-data kind is known for a single
            // position.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Die Maschen haben lange Zeit nicht mehr gestrickt.";
        }
        public PRE_StitchLongTimeMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_StitchLongTime, false)
        {
            // Each tuple is added as given. A null sequence clears the list, so no pins are
            // referenced.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = $"Die Maschen haben lange Zeit nicht mehr gestrickt.";
        }
    }
}
