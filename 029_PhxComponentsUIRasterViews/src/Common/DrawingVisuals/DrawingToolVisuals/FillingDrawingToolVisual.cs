namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the filling drawing tool.
/// </summary>
public sealed class FillingDrawingToolVisual : DrawingToolVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FillingDrawingToolVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public FillingDrawingToolVisual(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Starts drawing on construction; the filling tool uses the base geometry without
        // overriding it.
        InitiateDrawing();
    }
}
