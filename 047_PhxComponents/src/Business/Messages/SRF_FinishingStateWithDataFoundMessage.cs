/*
 * Builds an SRF evidence message, sub-kind SRF_FinishingStateWithDataFound, that carries only
 * back-reference pins and a fixed German development text. Unlike the RAZ and RSF messages, it
 * adds no parameter and exposes no property of its own. One constructor wraps a single position,
 * and the other copies a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class SRF_FinishingStateWithDataFoundMessage : EvidenceMessage
    {
        public SRF_FinishingStateWithDataFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.SRF, ShapeToRasterformMessageKind.SRF_FinishingStateWithDataFound, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text says the finishing layer holds changes that cannot be carried into the
            // raster form and are dropped during conversion.
            this.DevelopmentMessage = "Die Finishing-Ebene enthält Änderungen. Diese Änderungen können nicht in die Rasterform übernommen werden und entfallen bei der Konvertierung.";
        }

        public SRF_FinishingStateWithDataFoundMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions )
            : base(EvidenceMessageKind.SRF, ShapeToRasterformMessageKind.SRF_FinishingStateWithDataFound, false)
        {
            // A null sequence clears the pin list, and otherwise each tuple is appended unchanged.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die Finishing-Ebene enthält Änderungen. Diese Änderungen können nicht in die Rasterform übernommen werden und entfallen bei der Konvertierung.";
        }
    }
}
