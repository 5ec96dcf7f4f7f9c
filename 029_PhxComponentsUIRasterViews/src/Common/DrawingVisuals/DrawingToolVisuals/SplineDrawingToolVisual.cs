/*
 * Visual for the spline tool. It rebuilds its geometry as an open, unfilled polyline through the
 * grasper points in order. The geometry is frozen and becomes null when there are no points.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public sealed class SplineDrawingToolVisual : StartEndPointToolDrawingVisualBase
{
    public SplineDrawingToolVisual(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        InitiateDrawing();
    }

    internal override void CreateGeometry()
    {
        // A null point collection clears the geometry, so nothing is stroked.
        if (GrasperPoints == null)
        {
            Geometry = null;
            return;
        }

        var streamGeometry = new StreamGeometry();

        using (var streamGeometryContext = streamGeometry.Open())
        {
            var firstPoint = GrasperPoints.FirstOrDefault();
            // The figure is open and unfilled, so only its stroke shows. An empty collection
            // starts it at the default point (0,0).
            streamGeometryContext.BeginFigure(firstPoint, false, false);

            var points = GrasperPoints.Skip(1).ToArray();
            // The remaining points become stroked straight segments, so a single point gives a
            // figure with no segments.
            streamGeometryContext.PolyLineTo(points, true, false);
        }

        streamGeometry.FillRule = FillRule.Nonzero;
        // Freezing makes the finished geometry unmodifiable.
        streamGeometry.Freeze();

        Geometry = streamGeometry;
    }
}
