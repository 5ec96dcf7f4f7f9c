/*
 * Draws one draggable point of a main shape line on the raster view. The constructor sets grey and
 * white brushes, keeps the model, stores its absolute stitch position after InvertY, and then
 * calls Refresh. CreateGeometry turns that position into panel coordinates using the host's cell
 * size, pending-form anchor and execution-area height. For the last grading point it builds a
 * pointed end marker; for any other point it builds a small square. Each shape also gets a
 * slightly different background shape, which the inherited Draw paints in the contrast brush
 * beneath it. Hover changes are passed on to the line's table-item view model.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

using Phx.Components.Business;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Extensions.UI;
using Phx.Translation;

using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public sealed class MainShapeLinePointVisual : SingleShapePointVisualMoveable, IZIndexed
    {
        public MainShapeLinePointVisual(SingleShapeVisualHost singleShapeVisualHost, double zoomValue, MainShapeLinePointModel mainShapeLinePointModel)
            : base(singleShapeVisualHost, zoomValue, mainShapeLinePointModel)
        {
            StandardPenBrush = Brushes.DimGray;
            StandardFillBrush = Brushes.WhiteSmoke;
            MainShapeLinePointModel = mainShapeLinePointModel;
            // UiPointInStitches holds the point in its InvertY form. MoveAbsoluteTo later
            // overwrites it with the position as given, so callers must pass positions in that
            // same form.
            UiPointInStitches = mainShapeLinePointModel.AbsolutePositionInStitches.InvertY();
            // Refresh runs only after the model and the position are assigned, because the
            // geometry code reads both.
            Refresh();
        }

        public MainShapeLinePointModel MainShapeLinePointModel
        {
            get;
        }

        public override FixedDirectionType MovingFixedDirectionType
        {
            get
            {
                // The direction always comes from the model point, so the inherited IsMovingFixed
                // reflects the model and not anything assigned here.
                return MainShapeLinePointModel.FixedDirectionTypeOfPoint;
            }

            set
            {
            }
        }

        public override void DrawingVisualStateOnDrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
        {
            base.DrawingVisualStateOnDrawingStateChanged(sender, drawingVisualStateKind);

            if (sender is DrawingVisualState drawingVisualState && drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                // Only mouse-over changes are forwarded. The owning line's table-item view model
                // gets the new hover flag, so the point and its line entry highlight together.
                MainShapeLinePointModel.MainShapeLineModel.TableItemShapeLineViewModel.SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }

        public override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            DrawingVisualToolTipHelper.InitScreenTipOfShapeLinePoint(screenTip, MainShapeLinePointModel);
        }

        internal override void CreateGeometry()
        {
            // The anchor is scaled to panel units, and its Y is flipped against the execution-area
            // height. For example, a scaled anchor of (20, 30) with a height of 500 gives an
            // offset of (20, 470).
            var ndAreaCellSize = VisualHostBase.NdAreaCellSize;
            var offsetToUiZero = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
            offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;

            // Marker size in panel units depends on the zoom. A ZoomValue of 3 gives 4, 6 gives 8,
            // and 12 or more gives 12.
            var dimension = 12;
            if (ZoomValue < 4)
            {
                dimension = 4;
            }
            else if (ZoomValue < 12)
            {
                dimension = 8;
            }

            // This is integer division, so 12, 8 and 4 give 6, 4 and 2.
            var halfDimension = dimension / 2;

            // The last grading point is drawn as an arrow-like end marker. Every other point is
            // drawn as a square.
            if (MainShapeLinePointModel.IsLastGradingPoint)
            {
                var lineEndTriangleContrastGeometry = new StreamGeometry { FillRule = FillRule.EvenOdd };
                // The sign of offsetConstant decides which way the marker's body extends from the
                // tip. It depends on whether the point lies in the left half.
                var offsetConstant = MainShapeLinePointModel.IsCurrentPointLocationLeftHalf ? halfDimension : -halfDimension;
                using (var context = lineEndTriangleContrastGeometry.Open())
                {
                    var linePointPosition = UiPointInStitches.Multiply(ndAreaCellSize).Addition(offsetToUiZero);
                    // BeginFigure starts a filled, closed figure at the point itself, which is the
                    // tip. After the four LineTo calls the outline closes back to the tip, giving
                    // five corners.
                    context.BeginFigure(linePointPosition, true, true);

                    // From the tip, the corners step by offsetConstant, then 2×offsetConstant
                    // across, then 2×halfDimension down, then 2×offsetConstant back. With
                    // dimension 8 these steps are 4, 8, 8 and 8 units.
                    linePointPosition = linePointPosition.Subtract(offsetConstant, halfDimension);
                    context.LineTo(linePointPosition, true, false);

                    linePointPosition = linePointPosition.SubtractX(2 * offsetConstant);
                    context.LineTo(linePointPosition, true, false);

                    linePointPosition = linePointPosition.AdditionY(2 * halfDimension);
                    context.LineTo(linePointPosition, true, false);

                    linePointPosition = linePointPosition.AdditionX(2 * offsetConstant);
                    context.LineTo(linePointPosition, true, false);
                }

                // This first outline becomes the main Geometry. It is frozen so it can no longer
                // be modified once it is assigned.
                Geometry = lineEndTriangleContrastGeometry;
                Geometry.Freeze();

                // The second outline is built the same way but widened by the fixed distance of 2.
                // It is drawn beneath the main shape.
                var lineEndTriangleGeometry = new StreamGeometry { FillRule = FillRule.EvenOdd };
                const double distance = 2.0;
                offsetConstant = MainShapeLinePointModel.IsCurrentPointLocationLeftHalf ? halfDimension : -halfDimension;

                using (var context = lineEndTriangleGeometry.Open())
                {
                    // The start is moved 2 units along X from the point, and every later step adds
                    // or removes 2 × distance. This makes the background outline 2 units taller on
                    // each side than the main one.
                    var linePointPosition = UiPointInStitches.Multiply(ndAreaCellSize).Addition(offsetToUiZero).SubtractX(distance);
                    context.BeginFigure(linePointPosition, true, true);

                    linePointPosition = linePointPosition.Subtract(offsetConstant, halfDimension + distance);
                    context.LineTo(linePointPosition, true, false);

                    linePointPosition = linePointPosition.SubtractX(2 * offsetConstant - 2 * distance);
                    context.LineTo(linePointPosition, true, false);

                    linePointPosition = linePointPosition.AdditionY(2 * halfDimension + 2 * distance);
                    context.LineTo(linePointPosition, true, false);

                    linePointPosition = linePointPosition.AdditionX(2 * offsetConstant - 2 * distance);
                    context.LineTo(linePointPosition, true, false);
                }

                // The inherited Draw fills this background with ContrastBackgroundBrush before the
                // main shape, so only its outer rim stays visible.
                ContrastBackgroundGeometry = lineEndTriangleGeometry;
                ContrastBackgroundGeometry.Freeze();
            }
            else
            {
                var standardPointGeometry = new RectangleGeometry();
                // The square is centred on the mapped point by moving its top-left corner back by
                // half the dimension. For example, dimension 8 gives an 8×8 square starting 4
                // units up and left of the point.
                var standardPointRectangle = new Rect(
                    UiPointInStitches.Multiply(ndAreaCellSize).Addition(offsetToUiZero).Subtract(dimension / 2d),
                    new Size(dimension, dimension));
                standardPointGeometry.Rect = standardPointRectangle;
                standardPointGeometry.Freeze();
                Geometry = standardPointGeometry;

                // Rect.Inflate grows every side by 1.5, so an 8×8 square gets an 11×11 background
                // that shows as a 1.5-unit rim around it.
                standardPointRectangle = Rect.Inflate(standardPointRectangle, 1.5, 1.5);
                var ltrCornerGeometry = new RectangleGeometry(standardPointRectangle);
                ContrastBackgroundGeometry = ltrCornerGeometry;
                ContrastBackgroundGeometry.Freeze();
            }
        }
    }
}
