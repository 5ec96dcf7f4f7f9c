namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System;
using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Drawing tool visual base class.
/// </summary>
public abstract class DrawingToolVisualBase : DrawingVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DrawingToolVisualBase"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    protected DrawingToolVisualBase(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue)
    {
        // Keeps the tool's view model for derived classes, which cast it to their specific
        // interface.
        DrawingBusinessNdAreaViewModel = drawingBusinessNdAreaViewModel;
    }

    /// <summary>
    /// Assigned once in the constructor and never replaced.
    /// </summary>
    internal IDrawingNdAreaBaseViewModel DrawingBusinessNdAreaViewModel { get; }
}
