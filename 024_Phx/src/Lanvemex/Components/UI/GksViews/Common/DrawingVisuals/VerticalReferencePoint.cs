/*
 * Draws a dashed gray horizontal line centred on a reference point, reaching LengthLine units to
 * each side. The point's y axis is flipped for display, and the pen is restyled to set its
 * thickness, color and dash pattern.
 */
using Phx.Extensions.UI;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

/// <summary>
///     Defines a vertical reference point using a line with a fixed amount of cm
/// </summary>
internal sealed class VerticalReferencePoint : DrawingVisualBase
{
    /// <summary>
    /// Half the line length; the whole line spans 8 units and is not scaled by the zoom rescaling
    /// factor.
    /// </summary>
    private const int LengthLine = 4;

    internal VerticalReferencePoint(
        double zoomValue,
        double zoomRescalingFactor,
        Point visualOffsetOfDrawingVisuals,
        int rotationAngle,
        VerticalReferencePointViewModel verticalReferencePointViewModel) : base(
        zoomValue,
        zoomRescalingFactor,
        visualOffsetOfDrawingVisuals,
        rotationAngle,
        false)
    {
        // This must be set before InitiateDrawing because Draw reads it.
        UiPointInCm = verticalReferencePointViewModel.AbsolutePositionInCmOrStitches.InvertY();

        InitiateDrawing();
    }

    public Point UiPointInCm
    {
        get;
        set;
    }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // For example, the point (10,5) gives a line from (6,5) to (14,5).
        Point startPoint = UiPointInCm.SubtractX(LengthLine);
        Point labelingPoint = UiPointInCm.AdditionX(LengthLine);
        drawingContext.DrawLine(pen, startPoint, labelingPoint);
    }

    /// <summary>
    ///     Since we need a dotted lines we have to override the pen style
    /// </summary>
    internal override void RestyleVisualStateBasedPen(Pen currentPen)
    {
        // Thickness is the inverse of the zoom; for example, ZoomValue 4 gives 0.25.
        currentPen.Thickness = 1D / ZoomValue;
        currentPen.Brush = Brushes.Gray;
        // WPF dash lengths are multiples of the pen thickness, so 2,2 gives dashes and gaps of
        // equal length.
        currentPen.DashStyle = new DashStyle
        {
            Dashes = new DoubleCollection
            {
                2,
                2
            }
        };
    }
}
