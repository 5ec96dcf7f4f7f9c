namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Linq;
using System.Windows;
using System.Windows.Media;
using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the delete column drawing tool.
/// </summary>
public sealed class DeleteColumnsDrawingToolVisual : DeleteDrawingToolVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteColumnsDrawingToolVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public DeleteColumnsDrawingToolVisual(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Computes the column band immediately, so the visual is ready to draw on construction.
        Refresh();
    }

    /// <inheritdoc />
    internal override void CreateGeometry()
    {
        // If there are no grasper points, the geometry is cleared so nothing is drawn.
        if (GrasperPoints is null ||
            !GrasperPoints.Any())
        {
            Geometry = null;
            return;
        }

        // Only the first and last points matter, and they span the band. Both are the same point
        // when only one exists.
        Point startPoint = GrasperPoints.FirstOrDefault();
        Point endPoint = GrasperPoints.LastOrDefault();

        // adjust the positions
        startPoint.Y = 0;
        // The band covers the full execution-area height, because whole columns are deleted.
        endPoint.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height;

        // Extends the band half a cell beyond each end point in the direction of the drag, so end
        // columns clicked at their centres are fully covered. For example, with points x = 30 and
        // x = 70 and a cell width of 20, the band runs from 20 to 80.
        if (startPoint.X >= endPoint.X)
        {
            startPoint.X += VisualHostBase.NdAreaCellSize.Width / 2;
            endPoint.X -= VisualHostBase.NdAreaCellSize.Width / 2;
        }
        else
        {
            startPoint.X -= VisualHostBase.NdAreaCellSize.Width / 2;
            endPoint.X += VisualHostBase.NdAreaCellSize.Width / 2;
        }

        // find the visual
        var geometry = new RectangleGeometry(new Rect(startPoint, endPoint));
        // Frozen geometry is read-only and cannot be changed after assignment.
        geometry.Freeze();

        // add to visual
        Geometry = geometry;
    }
}
