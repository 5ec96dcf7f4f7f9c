/*
 * Builds an evidence message saying that a placement proposal for the shapes can only be worked
 * out while no form pieces are on the pattern yet, located by pin positions. One constructor wraps
 * a single position and the other copies a sequence of pin tuples. Both set the same kind and text
 * and set no context.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_FormPiecesPositioningProposalNotPossibleMessage : EvidenceMessage
    {
        public KWB_FormPiecesPositioningProposalNotPossibleMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesPositioningProposalNotPossible)
        {
            // Only X and Y are taken from the position, so the position (5, 2) becomes the pin (5,
            // 2, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Ein Vorschlag zur Platzierung der Schnitte kann nur ermittelt werden, " +
                "wenn noch keine Formteile auf dem Muster vorhanden sind.";
        }

        public KWB_FormPiecesPositioningProposalNotPossibleMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormPiecesPositioningProposalNotPossible)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Ein Vorschlag zur Platzierung der Schnitte kann nur ermittelt werden, " +
                "wenn noch keine Formteile auf dem Muster vorhanden sind.";
        }
    }
