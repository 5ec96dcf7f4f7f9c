/*
 * Sealed ke-tile visual that switches the outline brush to green and then draws itself. Its Draw
 * repeats the base outline logic: it strokes TileRect with the given pen and, when HasError is
 * set, adds a second outline with ErrorPen.
 */
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals
{
    public sealed class KeTileItemVisual : KeTileItemVisualBase
    {
        public KeTileItemVisual (VisualHostBase drawingViewVisualHost,
                                   double zoomValue,
                                   KeTileItemModel keTileItemItemModel) : base (drawingViewVisualHost, zoomValue, keTileItemItemModel)
        {
            StandardPenBrush = Brushes.Green;

            // Refresh runs after StandardPenBrush is reassigned, so it sees the green brush rather
            // than the base's DarkSlateGray.
            Refresh();
        }
        public override void Draw (DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            drawingContext.DrawRectangle(null, pen, TileRect);

            if (HasError == true)
            {
                drawingContext.DrawRectangle(Brushes.Transparent, ErrorPen, TileRect);
            }
        }
    }
}
