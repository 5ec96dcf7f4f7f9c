/*
 * Base for visuals made of several contour geometries, each drawn with its own fill brush and the
 * shared pen. The pen brush starts transparent, so outlines show only if a subclass or a restyle
 * changes it. No screen tip is shown.
 */
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System.Windows;
using Phx.Extensions;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal abstract class ContourGeometriesBase : DrawingVisualBase
{
    internal ContourGeometriesBase(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, IEnumerable<ContourGeometry> contourGeometries)
        : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, false)
    {
        StandardPenBrush = Resources.ColorResource.Transparent;
        ContourGeometries = contourGeometries;
    }
    public IEnumerable<ContourGeometry> ContourGeometries { get; }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // The sequence is enumerated again on every draw.
        ContourGeometries.ForEach((contour) => drawingContext.DrawGeometry(contour.FillBrush, pen, contour.Geometry));
    }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        // Do nothing here
    }
}
