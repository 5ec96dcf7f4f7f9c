/*
 * Creates an RSF evidence message, sub-kind RSF_NPValue, for a line whose stitch length value is
 * out of range. The line number is stored as the typed Line property and as the "Line" parameter
 * string, for example 300 as "300". Either one position or a sequence of pin tuples is attached,
 * and the base gets true as its third argument.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_NPValueMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_NPValueMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NPValue, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // The single pin keeps X and Y, and its ControlDataKind slot is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Stitch length value out of range";
        }

        public RSF_NPValueMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NPValue, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // Null pin input clears the list, and a non-null sequence appends each tuple
            // unchanged.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Stitch length value out of range";
        }
    }
}
