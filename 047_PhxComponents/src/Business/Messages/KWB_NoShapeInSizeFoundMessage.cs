/*
 * Builds an evidence message saying that the selected size contains no shapes, located either by
 * one position or by a sequence of pin tuples. Both constructors set the same kind and text.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_NoShapeInSizeFoundMessage : EvidenceMessage
    {
        public KWB_NoShapeInSizeFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_NoShapeInSizeFound)
        {
            // The single position becomes one pin whose control data kind is null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die ausgewählte Größe enthält keine Schnitte.";
        }

        public KWB_NoShapeInSizeFoundMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_NoShapeInSizeFound)
        {
            if (pinPositions != null)
            {
                // A null sequence skips this loop, and the pin list is cleared instead.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Die ausgewählte Größe enthält keine Schnitte.";
        }
    }
