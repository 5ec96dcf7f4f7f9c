/*
 * Draws a shape's root point as two concentric circles, at 0.5 and 1.1 times the current ellipse
 * radius, on top of what the base shape mark draws. The brushes are set before CreateGeometries
 * and InitiateDrawing so the first drawing already uses them. The screen tip header tells root
 * points of additional shape elements from ordinary ones by the view model's runtime type.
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
    internal sealed class OriginShapeMark : ShapeMarkBase
    {
        internal OriginShapeMark(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            OriginShapeMarkViewModelBase originShapeMarkViewModelBase,
            bool isMarkPointImagesVisible)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, originShapeMarkViewModelBase, isMarkPointImagesVisible)
        {
            StandardFillBrush = ColorResource.Transparent;
            StandardPenBrush = ColorResource.StandardBlack;

            CreateGeometries();
            InitiateDrawing();

            // InitScreenTip reads this property; the base already received the same view model
            // through its constructor.
            OriginShapeMarkViewModelBase = originShapeMarkViewModelBase;
        }

        internal OriginShapeMarkViewModelBase OriginShapeMarkViewModelBase { get; }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            base.Draw(drawingContext, fillBrush, pen);

            // The passed pen's thickness is set to 1 screen unit. A radius of 4 gives circles of
            // radius 2 and 4.4.
            pen.Thickness = 1 / ZoomValue;
            var radiusSmallCircle = CurrentRadiusEllipse * 0.5;
            var radiusLargeCircle = CurrentRadiusEllipse * 1.1;
            drawingContext.DrawEllipse(fillBrush, pen, UiPointInCmOrStitches, radiusSmallCircle, radiusSmallCircle);
            drawingContext.DrawEllipse(fillBrush, pen, UiPointInCmOrStitches, radiusLargeCircle, radiusLargeCircle);
        }

        internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            // The type test picks the additional-element text only for
            // OriginShapeMarkViewModelOfAdditionalShapeElement instances.
            screenTip.Header = OriginShapeMarkViewModelBase is OriginShapeMarkViewModelOfAdditionalShapeElement ?
                TranslationManager.Translation["ShapeMarkVectorGks_RootPoint_AdditionalShapeElement"].ToString() :
                TranslationManager.Translation["ShapeMarkVectorGks_RootPoint"].ToString();
            screenTip.Description = Helpers.ToolTipHelper.CreateToolTipOfMarkPoint(ShapeMarkViewModelBase);
        }
    }
}
