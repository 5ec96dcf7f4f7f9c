/*
 * Creates an RSF evidence message, sub-kind RSF_NPIndex, for a line whose stitch length index is
 * out of range. The line number lives both in Line and in the "Line" string parameter, with 15
 * stored as "15". The two constructors differ only in how back-reference pins are supplied, and
 * both pass true to the base.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_NPIndexMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_NPIndexMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NPIndex, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // X and Y become one pin tuple, and its ControlDataKind is left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Stitch length index out of range";

        }

        public RSF_NPIndexMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NPIndex, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // A null sequence clears the pin list, and otherwise each tuple is copied in as
            // enumerated.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Stitch length index out of range";
        }
    }
}
