/*
 * Builds the PRE_HangingStitches precondition message, which states in German that hanging
 * stitches are present. It passes false as the third base argument, unlike the comb-start,
 * connection-piece and duplicate-counter messages. Its constructors differ only in how the
 * back-reference pins are supplied.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_HangingStitchesMessage : EvidenceMessage
    {
        public PRE_HangingStitchesMessage(Data.Position<uint> pinPosition) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_HangingStitches, false)
        {
            // X converts implicitly from uint to uint?, and the control-data kind stays null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Es liegen hängende Maschen vor.";
        }
        public PRE_HangingStitchesMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_HangingStitches, false)
        {
            // Each supplied tuple is appended unchanged. A null argument clears the pin list,
            // leaving the message without pin references.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = $"Es liegen hängende Maschen vor.";
        }
    }
}
