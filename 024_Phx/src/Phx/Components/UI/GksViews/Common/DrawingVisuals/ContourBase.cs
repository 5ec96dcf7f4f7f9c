/*
 * Base for contour visuals whose Background maps onto the fill brush and triggers a redraw only
 * when the brush actually changes.
 */
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal class ContourBase : DrawingVisualBase
{
    internal ContourBase(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle)
        : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, false)
    {
    }

    public virtual Brush Background
    {
        get => StandardFillBrush;
        set
        {
            if (StandardFillBrush == value)
            {
                return;
            }
            StandardFillBrush = value;
            InitiateDrawing();
        }
    }

    internal override void RestyleVisualStateBasedPen(Pen pen)
    {
        // Thickness is divided by zoom so it stays constant on screen; for example, 2 at zoom 4
        // gives 0.5. The fill restyle below leaves the fill unaffected by visual state.
        pen.Thickness = DefaultThickness / ZoomValue;
        pen.Brush = StandardPenBrush;
    }

    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
        // Nothing to do here
    }
}
