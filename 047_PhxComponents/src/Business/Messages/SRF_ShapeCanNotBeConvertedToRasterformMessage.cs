/*
 * Builds an SRF evidence message, sub-kind SRF_ShapeCanNotBeConvertedToRasterform, holding only
 * back-reference pins and a German development text. It records no parameters, and its base call
 * passes false as the third argument, as the RAZ messages do. Pins come from one position or from
 * a tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class SRF_ShapeCanNotBeConvertedToRasterformMessage : EvidenceMessage
    {
        public SRF_ShapeCanNotBeConvertedToRasterformMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.SRF, ShapeToRasterformMessageKind.SRF_ShapeCanNotBeConvertedToRasterform, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The German text states that the floating cuts cannot be converted into a raster
            // form.
            this.DevelopmentMessage = "Die schwebenden Schnitte können nicht in eine Rasterform konvertiert werden.";
        }

        public SRF_ShapeCanNotBeConvertedToRasterformMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.SRF, ShapeToRasterformMessageKind.SRF_ShapeCanNotBeConvertedToRasterform, false)
        {
            // Null input clears the pins, while an empty sequence adds none.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die schwebenden Schnitte können nicht in eine Rasterform konvertiert werden.";
        }
    }
}
