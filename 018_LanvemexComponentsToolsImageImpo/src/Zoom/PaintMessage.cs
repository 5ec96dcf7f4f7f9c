/*
 * Event-aggregator message with a scroll position, zoom level and scroll ratios, published by
 * ImagePreviewMainViewModel and read by OriginalPreviewViewModel to scroll.
 */
using Phx.Components.Infrastructure;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public class PaintMessage : IEventAggregatorMessage
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double ZoomLevel { get; set; }
        public double HorizontalRatioX { get; set; }
        public double VerticalRatioY { get; set; }
    }
}
