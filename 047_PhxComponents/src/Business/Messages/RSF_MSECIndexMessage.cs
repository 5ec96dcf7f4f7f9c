/*
 * Creates an RSF evidence message, sub-kind RSF_MSECIndex, for a line whose carriage speed index
 * is out of range. Line is held as a ushort property and also as the "Line" parameter string, for
 * example 7 as "7". Pins come from one position or from a tuple sequence, and the base's third
 * argument is true.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_MSECIndexMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_MSECIndexMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_MSECIndex, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // The position maps to (X, Y, null), so its ControlDataKind slot stays null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Carriage speed index out of range";
        }

        public RSF_MSECIndexMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_MSECIndex, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // A null sequence leaves the pins cleared, while each non-null tuple is appended with
            // its own ControlDataKind.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Carriage speed index out of range";
        }
    }
}
