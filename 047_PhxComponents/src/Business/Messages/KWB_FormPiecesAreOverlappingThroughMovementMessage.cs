/*
 * Builds an evidence message warning that moving a form piece would overlap another form piece,
 * and asking whether to move it anyway. The message is located by pin positions. Either a single
 * position or a sequence of pin tuples may be passed, and both paths set the same kind and
 * two-part text.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_FormPiecesAreOverlappingThroughMovementMessage : EvidenceMessage
    {
        public KWB_FormPiecesAreOverlappingThroughMovementMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesAreOverlappingThroughMovement)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Durch das Verschieben des Formteiles kommt es zu einer Überlappung mit einem anderen Formteil. " +
                "Soll das Verschieben trotzdem durchgeführt werden?";
        }

        public KWB_FormPiecesAreOverlappingThroughMovementMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesAreOverlappingThroughMovement)
        {
            if (pinPositions != null)
            {
                // Tuples are added unchanged, in sequence order. When the sequence is null, the
                // else branch clears the pin list, so the message ends with no pins.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Durch das Verschieben des Formteiles kommt es zu einer Überlappung mit einem anderen Formteil. " +
                "Soll das Verschieben trotzdem durchgeführt werden?";
        }
    }
