/*
 * Visual for the polygon tool. It uses the line-based tool base's drawing unchanged and starts the
 * first drawing once construction has finished.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public sealed class PolygonDrawingToolVisual : DrawingToolVisualLineBased
{
    public PolygonDrawingToolVisual(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        InitiateDrawing();
    }
}
