/*
 * Creates an RSF evidence message, sub-kind RSF_YcType, for a line containing an error in a yc
 * type definition. The line number is held in Line and in the "Line" parameter string, for example
 * 210 as "210". Both constructors attach back-reference pins and pass true to the base's third
 * parameter.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_YcTypeMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_YcTypeMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_YcType, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // A lone position becomes a pin tuple with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Error in yc type definition";
        }

        public RSF_YcTypeMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_YcType, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // Null input leaves the pin list cleared, while an empty sequence adds no pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Error in yc type definition";
        }
    }
}
