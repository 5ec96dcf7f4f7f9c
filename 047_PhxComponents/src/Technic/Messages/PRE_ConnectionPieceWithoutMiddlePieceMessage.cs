/*
 * Reports the PRE_ConnectionPieceWithoutMiddlePiece precondition finding, with true as the third
 * base argument, and stores the pins it points back to. Both constructors end with the same German
 * text: when a connection piece is used, at least one middle piece must be defined, and
 * Sintral/Setup cannot be created.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_ConnectionPieceWithoutMiddlePieceMessage : EvidenceMessage
    {
        public PRE_ConnectionPieceWithoutMiddlePieceMessage(Data.Position<uint> pinPosition) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_ConnectionPieceWithoutMiddlePiece, true)
        {
            // A lone position carries no control-data kind, so the third tuple element is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Bei Verwendung eines Anschluss-Teils muss mindestens ein Mitten-Teil definiert sein. Sintral/Setup kann nicht erstellt werden.";
        }
        public PRE_ConnectionPieceWithoutMiddlePieceMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_ConnectionPieceWithoutMiddlePiece, true)
        {
            // Positions from the caller are added one by one, including any control-data kind.
            // Passing null empties the back-reference list, so the message ends up pointing at no
            // pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = $"Bei Verwendung eines Anschluss-Teils muss mindestens ein Mitten-Teil definiert sein. Sintral/Setup kann nicht erstellt werden.";
        }
    }
}
