namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Linq;
using System.Windows;
using System.Windows.Media;
using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the delete rows drawing tool.
/// </summary>
public sealed class DeleteRowsDrawingToolVisual : DeleteDrawingToolVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteRowsDrawingToolVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public DeleteRowsDrawingToolVisual(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Computes the row band immediately on construction.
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

        // The first and last points define the vertical extent of the band.
        Point startPoint = GrasperPoints.FirstOrDefault();
        Point endPoint = GrasperPoints.LastOrDefault();

        // adjust the positions
        startPoint.X = 0;
        // The band covers the full execution-area width, because whole rows are deleted.
        endPoint.X = VisualHostBase.VirtualPanelSizeOfExecutionArea.Width;

        // Grows the band half a cell past each end along the drag direction. For example, with y =
        // 40 and y = 100 and a cell height of 20, the band runs from 30 to 110.
        if (startPoint.Y >= endPoint.Y)
        {
            startPoint.Y += VisualHostBase.NdAreaCellSize.Height / 2;
            endPoint.Y -= VisualHostBase.NdAreaCellSize.Height / 2;
        }
        else
        {
            startPoint.Y -= VisualHostBase.NdAreaCellSize.Height / 2;
            endPoint.Y += VisualHostBase.NdAreaCellSize.Height / 2;
        }

        // find the visual
        var geometry = new RectangleGeometry(new Rect(startPoint, endPoint));
        // Freezing fixes the geometry before it is handed to the visual.
        geometry.Freeze();

        // add to visual
        Geometry = geometry;
    }

    /// <inheritdoc />
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "CodeQuality",
        "IDE0051:Remove unused private members",
        Justification = "Method is used in derived classes only.")]
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
    }
}
