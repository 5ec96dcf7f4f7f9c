/*
 * Builds an evidence message saying that a form piece cannot be updated because it would overlap
 * other form pieces, located by pin positions. The two constructors set the same kind and text and
 * differ only in their pin input: a single position or a tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_FormPiecesUpdateNotPossibleBecauseOverlappingMessage : EvidenceMessage
    {
        public KWB_FormPiecesUpdateNotPossibleBecauseOverlappingMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesUpdateNotPossibleBecauseOverlapping)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Eine Aktualisierung eines Formteiles ist nicht möglich, " +
                "weil es zu einer Überlappung mit anderen Formteilen kommen würde.";
        }

        public KWB_FormPiecesUpdateNotPossibleBecauseOverlappingMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesUpdateNotPossibleBecauseOverlapping)
        {
            if (pinPositions != null)
            {
                // Each tuple keeps its own control data kind, whereas the single-position
                // constructor always sets it to null. A null sequence clears the list instead of
                // being enumerated.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Eine Aktualisierung eines Formteiles ist nicht möglich, " +
                "weil es zu einer Überlappung mit anderen Formteilen kommen würde.";
        }
    }
