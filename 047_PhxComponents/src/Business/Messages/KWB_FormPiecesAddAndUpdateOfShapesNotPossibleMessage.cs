/*
 * Builds an evidence message stating that shapes cannot be added and updated at the same time and
 * must be handled one after another, located by pin positions. The two constructors share kind and
 * text. One wraps a single position as a pin tuple with a null control data kind, and the other
 * copies a sequence of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_FormPiecesAddAndUpdateOfShapesNotPossibleMessage : EvidenceMessage
    {
        public KWB_FormPiecesAddAndUpdateOfShapesNotPossibleMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesAddAndUpdateOfShapesNotPossible)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Schnitte können nicht gleichzeit hinzugefügt und aktualsiert werden. Führen Sie diese Arbeitsschnitte nacheinander durch.";
        }

        public KWB_FormPiecesAddAndUpdateOfShapesNotPossibleMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesAddAndUpdateOfShapesNotPossible)
        {
            if (pinPositions != null)
            {
                // A null sequence is not enumerated; the else branch clears the pin list instead.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Schnitte können nicht gleichzeit hinzugefügt und aktualsiert werden. Führen Sie diese Arbeitsschnitte nacheinander durch.";
        }
    }
