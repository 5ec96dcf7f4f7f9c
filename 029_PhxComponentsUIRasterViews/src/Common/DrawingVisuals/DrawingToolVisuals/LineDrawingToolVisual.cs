namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the line drawing tool.
/// </summary>
public sealed class LineDrawingToolVisual : DrawingToolVisualLineBased
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LineDrawingToolVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public LineDrawingToolVisual(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Starts drawing on construction; the polyline geometry comes from the line-based base
        // class.
        InitiateDrawing();
    }
}
