/*
 * Visual for the freehand pen tool. All drawing behaviour comes from the line-based tool base, and
 * the constructor only starts the first drawing once base construction has finished.
 */
using System.Windows.Media.Animation;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public sealed class PenDrawingToolVisual : DrawingToolVisualLineBased
{
    public PenDrawingToolVisual(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        InitiateDrawing();
    }
}
