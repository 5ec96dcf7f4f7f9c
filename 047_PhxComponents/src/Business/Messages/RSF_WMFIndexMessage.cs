/*
 * Creates an RSF evidence message, sub-kind RSF_WMFIndex, for a line whose takedown index is out
 * of range. The line number is recorded as Line and as the "Line" parameter text, for example 64
 * as "64". Either constructor attaches back-reference pins and hands true to the base as its third
 * argument.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RSF_WMFIndexMessage : EvidenceMessage
    {
        public ushort Line { get; private set; }

        public RSF_WMFIndexMessage(ushort Line, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_WMFIndex, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // One pin tuple is built from X and Y, and its ControlDataKind is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Takedown index out of range";
        }

        public RSF_WMFIndexMessage(ushort Line, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_WMFIndex, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;
            // With null pinPositions the list is cleared, and otherwise each tuple is appended
            // including its ControlDataKind.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Takedown index out of range";
        }
    }
}
