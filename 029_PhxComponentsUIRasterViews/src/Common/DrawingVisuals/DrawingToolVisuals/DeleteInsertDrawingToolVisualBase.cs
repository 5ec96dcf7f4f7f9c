namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Windows.Media;
using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Base drawing view model class for delete and insert visuals.
/// </summary>
public abstract class DeleteInsertDrawingToolVisualBase : StartEndPointToolDrawingVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteInsertDrawingToolVisualBase"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    protected DeleteInsertDrawingToolVisualBase(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // The thin 1.0 outline is shared by all delete and insert band visuals.
        PenDefaultThickness = 1.0;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "CodeQuality",
        "IDE0051:Remove unused private members",
        Justification = "Method is used in derived classes only.")]
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
    }
}
