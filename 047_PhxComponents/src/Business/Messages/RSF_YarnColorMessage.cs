/*
 * Creates an RSF evidence message, sub-kind RSF_YarnColor, for a line whose yarn color is invalid.
 * Line is kept as a ushort property and as the "Line" string parameter, with 3 stored as "3". Pins
 * come from one position or from a ready-made tuple sequence, and the base's third argument is
 * true.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_YarnColorMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_YarnColorMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_YarnColor, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // The given position is added as (X, Y, null), so no ControlDataKind is recorded.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Yarn color not valid";
        }

        public RSF_YarnColorMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_YarnColor, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // A null sequence clears the pins, and each tuple of a non-null sequence is appended
            // as it is enumerated.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Yarn color not valid";
        }
    }
}
