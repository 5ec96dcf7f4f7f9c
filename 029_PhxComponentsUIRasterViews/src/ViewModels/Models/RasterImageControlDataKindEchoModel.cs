/*
 * Carries a control data kind with a start position and a width; all three are plain settable
 * values with no checks, so any integer passes through unchanged.
 */
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models
{
    public class RasterImageControlDataKindEchoModel
    {
        public RasterImageControlDataKindEchoModel(
            RasterImageControlDataKind rasterImageControlDataKind, int startPosition, int width)
        {
            this.StartPosition = startPosition;
            this.Width = width;
            this.RasterImageControlDataKind = rasterImageControlDataKind;
        }

        public RasterImageControlDataKind RasterImageControlDataKind { get; set; }
        public int StartPosition { get; set; }
        public int Width { get; set; }
    }
}
