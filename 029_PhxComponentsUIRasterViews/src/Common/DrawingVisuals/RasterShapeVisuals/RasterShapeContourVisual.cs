/*
 * Draws one raster shape as a closed polygon built from the model's contour points. Points are
 * scaled by cell size and flipped so that the model's Y axis points up on screen. Draw first
 * paints the shape with a light, wider shadow pen and then with the given pen. When a name is
 * present, it adds a grey label box centred near the bottom of the shape's bounds. Moving by a
 * delta sets a translate transform on the visual rather than rebuilding the geometry. The fill
 * brush changes with selection and mouse-over state. Moving direction and z-order are read from
 * the contour model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals
{
    public sealed class RasterShapeContourVisual
        : RasterShapeVisualMoveable, IZIndexed
    {
        public RasterShapeContourVisual(RasterShapeVisualHost singleShapeVisualHost,
                                        double zoomValue,
                                        RasterShapeContourModel rasterShapeContourModel)
            : base(singleShapeVisualHost, zoomValue, rasterShapeContourModel)
        {
            StandardPenBrush = Brushes.Black;
            ShadowPen = new Pen(Brushes.WhiteSmoke, 2);

            // With no form-piece view model, the name stays empty, and Draw then skips the label.
            var displayName = "";
            if (rasterShapeContourModel.TableItemFormPieceViewModel != null)
            {
                displayName = rasterShapeContourModel.TableItemFormPieceViewModel.Name;
            }

            FormattedText = DrawingToolsHelper.CreateFormattedStandardText(
                displayName,
                Brushes.White,
                12);

            StandardFillBrush = ColorResources.RasterShapeElementFill;
            TranslateTransform = new TranslateTransform(0, 0);
            Opacity = 1;
            Refresh();
        }

        private FormattedText FormattedText { get; }
        private Pen ShadowPen { get; }

        public RasterShapeContourModel RasterShapeContourModel =>
            (RasterShapeContourModel)RasterShapePartModel;

        public override FixedDirectionType MovingFixedDirectionType
        {
            get => RasterShapeContourModel.FixedDirectionType;
            // Assignments are ignored. The direction always comes from the contour model.
            set { }
        }

        public int ZIndex => RasterShapeContourModel.ZIndex;

        public override void Draw(DrawingContext drawingContext, Brush? fillBrush, Pen? pen)
        {
            // Shadow
            base.Draw(drawingContext, fillBrush, ShadowPen);

            // Shape
            base.Draw(drawingContext, fillBrush, pen);
            if (FormattedText.Text != string.Empty && Geometry is not null)
            {
                // For example, with bounds from x 100 to 200, a bottom of 300 and a text width of
                // 40, this gives x = 200 − 50 − 20 − 6 = 124 and y = 280. The box then runs from
                // 124 to 176, centred at 150.
                var displayNamePoint = Geometry
                    .Bounds.BottomRight.SubtractX(
                        Geometry.Bounds.Width / 2d
                        + FormattedText.Width / 2d + 6)
                    .SubtractY(20);

                // Hintergrund display name
                drawingContext.DrawRectangle(
                    Brushes.Gray,
                    null,
                    new Rect(
                        displayNamePoint,
                        new Size(FormattedText.Width + 12, FormattedText.Height)));

                // Displayname
                drawingContext.DrawText(FormattedText, displayNamePoint.AdditionX(6));
            }
        }

        public override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            DrawingVisualToolTipHelper
                .InitScreenTipOfRasterShapeContour(screenTip, RasterShapeContourModel);
        }

        public override void MoveDeltaTo(Point offset)
        {
            // Each call replaces the transform, so the offset is measured from the drawn geometry,
            // not added to earlier moves.
            Transform = new TranslateTransform(offset.X, offset.Y);
            base.MoveDeltaTo(offset);
        }

        internal override void CreateGeometry()
        {
            // The points are materialised once, so the empty check and the projection read the
            // same sequence. With no points, Geometry becomes null and Draw skips the label.
            var contourPoints = RasterShapeContourModel.ContourPoints.ToList();
            if (contourPoints.Any() is false)
            {
                Geometry = null;
                return;
            }

            var cellSize = VisualHostBase.NdAreaCellSize;
            var offsetToUiZero = new Point(0, 0);
            // Only the Y component is set, to the panel height. The flipped, scaled points are
            // shifted by it so that they land in panel coordinates.
            offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;

            var newPoints
                = contourPoints.Select(
                    d => d.InvertY().Multiply(cellSize)
                        .Addition(offsetToUiZero)).ToList();

            var targetGeometry = new StreamGeometry();
            using (var context = targetGeometry.Open())
            {
                // The figure starts at the first point and is filled and closed, so the outline
                // returns to the start. PolyLineTo receives all points, including the first again.
                context.BeginFigure(newPoints.FirstOrDefault(), true, true);
                context.PolyLineTo(newPoints, true, false);
            }

            // With Nonzero, regions where the outline overlaps itself are still filled.
            targetGeometry.FillRule = FillRule.Nonzero;
            targetGeometry.Freeze();
            Geometry = targetGeometry;
        }

        /// <summary>
        /// A null fill from the base is kept, so an unfilled shape stays unfilled. Otherwise,
        /// selected plus mouse over takes priority over mouse over alone, which takes priority over
        /// selected alone. With neither state, the base result stands.
        /// </summary>
        internal override void RestyleVisualStateBasedFillBrush(ref Brush? fillBrush)
        {
            base.RestyleVisualStateBasedFillBrush(ref fillBrush);
            if (fillBrush is null)
            {
                return;
            }

            if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
            {
                fillBrush = ColorResources.RasterShapeElementSelectedMouseOver;
            }
            else if (DrawingVisualState.IsMouseOver)
            {
                fillBrush = ColorResources.RasterShapeElementMouseOverFill;
            }
            else if (DrawingVisualState.IsSelected)
            {
                fillBrush = ColorResources.RasterShapeElementSelected;
            }
        }
    }
}
