/*
 * Draws an origin point's symmetry axis as a dash-dot line between the view model's start and end
 * data points. Each end is pushed outward by a fixed screen distance. The end points are computed
 * once in the constructor, at the zoom of that moment, while the pen thickness is reset at each
 * draw. Its screen tip shows only a translated header.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions.UI;
using Phx.Translation;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal sealed class OriginPointSymmetryAxis : DrawingVisualBase
    {
        private readonly Point symmetryEndPoint;
        private readonly Point symmetryStartPoint;

        internal OriginPointSymmetryAxis(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            OriginPointSymmetryAxisViewModel originPointSymmetryAxisViewModel)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, false)
        {
            // WPF dash lengths scale with pen thickness; the pattern 16, 5, 3, 5 gives a long
            // dash, a gap, a short dash and a gap.
            CurrentPen.DashStyle = new DashStyle { Dashes = new DoubleCollection { 16, 5, 3, 5 } };

            StandardPenBrush = ColorResource.StandardBlack;

            // 10 screen units turned into data units; at zoom 2 each end moves 5 units.
            double additionalSpacingToDataPoints = 10 / ZoomValue;
            // Both points get their Y inverted; the offsets run in opposite directions so the
            // axis extends past each data point.
            symmetryStartPoint = originPointSymmetryAxisViewModel.StartDataPointInCm.InvertY().AdditionY(additionalSpacingToDataPoints);
            symmetryEndPoint = originPointSymmetryAxisViewModel.EndDataPointInCm.InvertY().SubtractY(additionalSpacingToDataPoints);

            InitiateDrawing();
        }

        internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            screenTip.Header = TranslationManager.Translation["ShapeMarkVectorGks_SymmetryAxis"].ToString();
            screenTip.Description = string.Empty;
        }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // The thickness is set on CurrentPen just before drawing, so the line stays 1 screen
            // unit wide at the current zoom.
            CurrentPen.Thickness = 1 / ZoomValue;

            // The rotate transform is pushed only when one exists, so the axis turns with the view
            // rotation.
            if (VisualRotateTransform is not null)
            {
                drawingContext.PushTransform(VisualRotateTransform);
            }

            drawingContext.DrawLine(pen, symmetryStartPoint, symmetryEndPoint);
        }
    }
}
