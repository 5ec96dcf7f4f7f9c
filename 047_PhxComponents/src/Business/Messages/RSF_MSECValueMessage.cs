/*
 * Creates an RSF evidence message, sub-kind RSF_MSECValue, for a line whose carriage speed value
 * is out of range. The ushort line number is kept as Line and as the "Line" parameter text, for
 * example 120 as "120". Either constructor attaches back-reference pins and passes true as the
 * base's third argument.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_MSECValueMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_MSECValueMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_MSECValue, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // One position becomes one pin tuple whose ControlDataKind is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Carriage speed value out of range";
        }

        public RSF_MSECValueMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_MSECValue, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // With null input the pin list is cleared, and with an empty sequence nothing is
            // added.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Carriage speed value out of range";
        }
    }
}
