/*
 * Draws one straight line from StartPoint to EndPoint in the echo border colour at a default
 * thickness of 2, ignoring the fill brush. The constructor starts no drawing, and both points keep
 * their defaults until they are set.
 */
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal class CombinePointsEcho : DrawingVisualBase
{
    internal CombinePointsEcho(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle)
        : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, false)
    {
        StandardPenBrush = Resources.ColorResource.DrawingEchoBorder;
        DefaultThickness = 2d;
    }

    internal Point StartPoint { get; set; }
    internal Point EndPoint { get; set; }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        drawingContext.DrawLine(pen, StartPoint, EndPoint);
    }
}
