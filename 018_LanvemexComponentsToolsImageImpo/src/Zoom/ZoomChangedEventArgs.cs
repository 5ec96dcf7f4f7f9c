/*
 * Immutable event data carrying a signed zoom step, which ImagePreviewMainViewModel applies to its
 * slider.
 */
using System;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public sealed class ZoomChangedEventArgs : EventArgs
    {
        public ZoomChangedEventArgs(int zoomOffset)
        {
            ZoomOffset = zoomOffset;
        }

        public int ZoomOffset { get; }
    }
}
