namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Windows.Media;
using Helpers;
using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;

/// <summary>
/// Delete drawing tool base class.
/// </summary>
public abstract class DeleteDrawingToolVisualBase : DeleteInsertDrawingToolVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteDrawingToolVisualBase"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    protected DeleteDrawingToolVisualBase(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // set default pens
        StandardPenBrush = Brushes.Red;
        // The fill is red with alpha 0x20 (about 12% opacity), so the cells beneath stay visible.
        // The cast expects ConvertFrom to return a SolidColorBrush for a colour string.
        StandardFillBrush = GeometryHelpers.CreateDrawingDeleteFillBrush((SolidColorBrush)new BrushConverter().ConvertFrom("#20FF0000"));
    }
}
