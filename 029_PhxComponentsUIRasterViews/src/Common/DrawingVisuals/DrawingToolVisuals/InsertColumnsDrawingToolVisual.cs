namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Linq;
using System.Windows;
using System.Windows.Media;
using VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the insert columns drawing tool.
/// </summary>
public sealed class InsertColumnsDrawingToolVisual : InsertDrawingToolVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InsertColumnsDrawingToolVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public InsertColumnsDrawingToolVisual(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Builds the column band on construction.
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

        // The first and last points define the horizontal extent of the insert band.
        Point startPoint = GrasperPoints.FirstOrDefault();
        Point endPoint = GrasperPoints.LastOrDefault();

        // adjust the positions
        startPoint.Y = 0;
        // The band covers the full execution-area height, because whole columns are inserted.
        endPoint.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height;

        // Widens the band by half a cell at each end along the drag direction. For example, with x
        // = 70 and x = 30 and a cell width of 20, start becomes 80 and end becomes 20, and Rect
        // normalises the two.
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
        // Freezing makes the geometry read-only before assignment.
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
