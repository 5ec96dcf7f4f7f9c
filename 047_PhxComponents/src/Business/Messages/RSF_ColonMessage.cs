/*
 * Creates an RSF evidence message, sub-kind RSF_Colon, for a numbered line that is missing a
 * colon. The line number is kept twice, as the typed Line property and as the "Line" string
 * parameter, so 42 is stored as "42". Unlike the RAZ and SRF messages, it passes true as the
 * base's third argument.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_ColonMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_ColonMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_Colon, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // A single position is stored as (X, Y, null), with no ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Colon missing";
        }

        public RSF_ColonMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_Colon, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // A null sequence clears the pin list, and otherwise every tuple is appended
            // unchanged.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Colon missing";
        }
    }
}
