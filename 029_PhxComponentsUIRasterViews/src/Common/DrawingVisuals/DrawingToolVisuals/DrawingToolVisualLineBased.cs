namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Linq;
using System.Windows;
using System.Windows.Media;
using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the line drawing tool visual.
/// </summary>
public abstract class DrawingToolVisualLineBased : StartEndPointToolDrawingVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DrawingToolVisualLineBased"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    protected DrawingToolVisualLineBased(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Here the constructor calls CreateGeometry directly rather than InitiateDrawing.
        CreateGeometry();
    }

    /// <inheritdoc />
    internal override void CreateGeometry()
    {
        // A null point list clears the line. An empty list still builds a figure starting at the
        // default point with no segments.
        if (GrasperPoints is null)
        {
            Geometry = null;
            return;
        }

        var geometry = new StreamGeometry();
        using (StreamGeometryContext geometryContext = geometry.Open())
        {
            // move point to the start
            geometryContext.BeginFigure(GrasperPoints.FirstOrDefault(), false, false);

            // create line without the first point
            Point[] followingPoints = GrasperPoints.Skip(1).ToArray();
            // Each segment is stroked and not smoothly joined, so this is an open polyline through
            // all grasper points.
            geometryContext.PolyLineTo(followingPoints, true, false);
        }

        // freeze and change the geometry
        geometry.FillRule = FillRule.Nonzero;

        // Freezing makes the geometry read-only before it is assigned.
        geometry.Freeze();
        Geometry = geometry;
    }
}
