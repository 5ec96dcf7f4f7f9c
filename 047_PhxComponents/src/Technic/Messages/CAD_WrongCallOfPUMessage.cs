/*
 * Builds the carriage-direction evidence message raised when the process unit was called with the
 * wrong rows. It carries only pin back-references and a fixed development text.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// The message if the carriage direction process unit was not called with the correct rows.
    /// </summary>
    public sealed class CAD_WrongCallOfPUMessage : EvidenceMessage
    {
        public CAD_WrongCallOfPUMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_WrongCallOfPU, true)
        {
            // Records the single pin as a three-part entry shaped like the list overload's tuples:
            // X first, Y second, and no control data kind.
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"The ProcessUnitCarriageDirection was not called with the correct rows";
        }


        public CAD_WrongCallOfPUMessage(IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_WrongCallOfPU, true)
        {
            if (pinPositions != null)
            {
                // Appends each tuple in the order the sequence yields them.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence leaves the pin list empty, clearing anything already in it.
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = $"The ProcessUnitCarriageDirection was not called with the correct rows";
        }
    }
}
