/*
 * Builds an evidence message warning that moving a form piece past the pattern's outer edge cuts
 * part of it off, and asking whether to move it anyway. The message is located by pin positions.
 * Both constructors set the same kind and text and differ only in taking one position or a
 * sequence of pin tuples. Neither constructor sets a context or a selection query.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_FormPieceOutsidePatternThroughMovementMessage : EvidenceMessage
    {
        public KWB_FormPieceOutsidePatternThroughMovementMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPieceOutsidePatternThroughMovement)
        {
            // X and Y fill the first two tuple slots, and the control data kind stays null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Durch das Verschieben des Formteiles über den Außenrand des Musters wird ein Teil abgeschnitten. Soll das Verschieben trotzdem durchgeführt werden?";
        }

        public KWB_FormPieceOutsidePatternThroughMovementMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPieceOutsidePatternThroughMovement)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Durch das Verschieben des Formteiles über den Außenrand des Musters wird ein Teil abgeschnitten. Soll das Verschieben trotzdem durchgeführt werden?";
        }
    }
