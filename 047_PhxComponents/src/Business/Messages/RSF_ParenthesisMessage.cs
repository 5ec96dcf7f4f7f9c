using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_ParenthesisMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_ParenthesisMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_Parenthesis, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // The position becomes the tuple (X, Y, null), with no ControlDataKind attached.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Mismatch of parenthesis";
        }

        public RSF_ParenthesisMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_Parenthesis, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // A null sequence clears the pin list, while an empty one leaves it untouched.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Mismatch of parenthesis";
        }
    }
}
