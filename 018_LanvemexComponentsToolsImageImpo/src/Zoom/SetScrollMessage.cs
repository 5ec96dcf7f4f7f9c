/*
 * Scroll offset pair published by OriginalPreviewViewModel and handled by
 * ImagePreviewMainViewModel.
 */
using Phx.Components.Infrastructure;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public sealed class SetScrollMessage : IEventAggregatorMessage
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
