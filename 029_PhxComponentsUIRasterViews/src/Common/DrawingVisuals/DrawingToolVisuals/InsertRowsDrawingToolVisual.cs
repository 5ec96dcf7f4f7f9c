namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Linq;
using System.Windows;
using System.Windows.Media;
using VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the insert drawing tool.
/// </summary>
public sealed class InsertRowsDrawingToolVisual : InsertDrawingToolVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InsertRowsDrawingToolVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public InsertRowsDrawingToolVisual(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Starts drawing on construction through InitiateDrawing, unlike the column variant, which
        // calls Refresh.
        InitiateDrawing();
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

        // The first and last points define the vertical extent of the insert band.
        Point startPoint = GrasperPoints.FirstOrDefault();
        Point endPoint = GrasperPoints.LastOrDefault();

        // adjust the positions
        startPoint.X = 0;
        // The band covers the full execution-area width, because whole rows are inserted.
        endPoint.X = VisualHostBase.VirtualPanelSizeOfExecutionArea.Width;

        // Pads the band by half a cell at each end along the drag direction, so the end rows are
        // fully covered.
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
