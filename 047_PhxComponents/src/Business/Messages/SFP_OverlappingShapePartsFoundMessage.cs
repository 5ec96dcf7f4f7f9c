/*
 * Builds the SFP evidence message for at least two shape parts that overlap. Like the other
 * pin-only messages, it holds no parameters, context or selection queries. It is built from either
 * one pin or a list of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class SFP_OverlappingShapePartsFoundMessage : EvidenceMessage
    {
        public SFP_OverlappingShapePartsFoundMessage(Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.SFP,
                CreateShapeFromPatternMessageKind.SFP_OverlappingShapePartsFound, false)
        {
            // The single-pin form always adds one pin, and its ControlDataKind is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "At least two Shape Parts are overlapping each other.";
        }
        public SFP_OverlappingShapePartsFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.SFP,
                CreateShapeFromPatternMessageKind.SFP_OverlappingShapePartsFound, false)
        {
            // Null clears the pins rather than adding, leaving none; otherwise every tuple,
            // including a null X or a set kind, is appended as given.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "At least two Shape Parts are overlapping each other.";
        }
    }
}
