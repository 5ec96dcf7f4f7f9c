/*
 * Visual for the rectangle tool. It uses the start/end point base, with its blue pen two units
 * wide, and starts drawing once construction has finished.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public sealed class RectangleDrawingToolVisual : StartEndPointToolDrawingVisualBase
{
    public RectangleDrawingToolVisual(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        InitiateDrawing();
    }
}
