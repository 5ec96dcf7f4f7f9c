/*
 * Draws a main shape line as an open polyline through its rasterized positions, mapped to panel
 * coordinates. It can also draw a small square marker near the middle of the line when the model
 * reports a line error. The constructor fixes the pens and brushes, works out the marker's
 * position, and gives completion lines their own colour and dashes. It then calls Refresh. Draw
 * paints the line twice, first with a shadow pen and then with the pen passed in, and paints any
 * marker squares on top. Hover changes and the screen tip are passed on to the model's table-item
 * view model and a helper.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Extensions.UI;
using Phx.Translation;

using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public sealed class MainShapeLineVisual : SingleShapePartVisualBase, IZIndexed
    {
        /// <summary>
        /// The marker edge length is this value times ZoomValue.
        /// </summary>
        private static readonly int additionalInfoWidth = 3;
        /// <summary>
        /// Both marker rectangles are nullable. A null value means no marker of that kind is drawn.
        /// </summary>
        private readonly Point errorRectLocation;
        private Rect? errorRect;
        private Rect? shapeCurveTypeRect;
        private readonly Point shapeCurveTypeLocation;

        public MainShapeLineVisual(SingleShapeVisualHost singleShapeVisualHost, double zoomValue, MainShapeLineModel mainShapeLineModel)
            : base(singleShapeVisualHost, zoomValue, mainShapeLineModel)
        {
            StandardPen = new Pen
            {
                Brush = Brushes.White,
                Thickness = 2,
            };
            StandardPenBrush = Brushes.Black;
            StandardFillBrush = Brushes.Transparent;

            ShadowPen = new Pen(Brushes.WhiteSmoke, 2);
            
            MainShapeLineModel = mainShapeLineModel;

            // Koordinaten der Fehlerposition auf der Hauptlinie ermitteln
            Point errorRectPosition;
            // With three or fewer rasterized positions, the midpoint of the first and last
            // position is used. It is multiplied by cell size and offset, as in the other
            // branch. An empty list gives the offset of (0, 0).
            if (MainShapeLineModel.RasterizedInfos.Count() <= 3)
            {
                var rasterizedLineInfos = MainShapeLineModel.RasterizedInfos.ToList();
                var firstPosition = rasterizedLineInfos.FirstOrDefault()?.Position ?? new Point();
                var lastPosition = rasterizedLineInfos.LastOrDefault()?.Position ?? new Point();
                var relativeMiddlePosition = (lastPosition - firstPosition) / 2;
                var ndAreaCellSize = VisualHostBase.NdAreaCellSize;
                var offsetToUiZero = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
                offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;

                errorRectPosition = (firstPosition + relativeMiddlePosition)
                    .InvertY()
                    .Multiply(ndAreaCellSize)
                    .Addition(offsetToUiZero);
            }
            else
            {
                // With more than three positions the middle element is used. Seven positions give
                // index 3, the fourth; four positions give index 2.
                var middleIndex = MainShapeLineModel.RasterizedInfos.Count() / 2;
                errorRectPosition = MainShapeLineModel.RasterizedInfos.ToList()[middleIndex].Position;

                var ndAreaCellSize = VisualHostBase.NdAreaCellSize;
                var offsetToUiZero = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
                offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;

                errorRectPosition = errorRectPosition
                    .InvertY()
                    .Multiply(ndAreaCellSize)
                    .Addition(offsetToUiZero);
            }

            // errorRect must hold a value before CalculateInfoRect is called, because that method
            // returns without change on a null rectangle.
            if (MainShapeLineModel.IsLineError)
            {
                this.errorRectLocation = errorRectPosition;
                this.errorRect = new Rect();
                this.CalculateInfoRect(ref this.errorRect, this.errorRectLocation);
            }

            // Completion Lines -> stlye: MediumAquamarine / Dotted
            if (MainShapeLineModel.TableItemShapeLineViewModel.IsCompletionLine)
            {
                // Completion lines get a separate pen colour and a dash pattern of 2.
                StandardPenBrush = Brushes.MediumAquamarine;
                CurrentPen.DashStyle = new DashStyle(new double[] { 2 }, 0);
            }

            if (false /* MainShapeLineModel.TableItemShapeLineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.Complex (other version) */)
            {
                // Dash-Style-Daten wie: VisualHostFormShapeComplexCurveHelper.GetShapeLineStylePenByComplexCurveState(...)
                CurrentPen.DashCap = PenLineCap.Flat;
                CurrentPen.DashStyle = new DashStyle(new double[] { 1 }, 1);

                this.shapeCurveTypeLocation = errorRectPosition;
                this.shapeCurveTypeRect = new Rect();
                this.CalculateInfoRect(ref this.shapeCurveTypeRect, this.shapeCurveTypeLocation);
            }

            Refresh();
        }

        /// <summary>
        /// Sizes a marker square around a centre point and writes it back through the ref
        /// parameter. A null input is left null.
        /// </summary>
        private void CalculateInfoRect(ref Rect? infoRect, Point rectLocation)
        {
            if (!infoRect.HasValue)
            {
                return;
            }

            var infoRectValue = infoRect.Value;

            // The marker grows with the zoom. At ZoomValue 4 the square is 12×12 and is placed 6
            // units up and left of the given location, so it is centred there.
            var width = additionalInfoWidth * this.ZoomValue;
            infoRectValue.Width = width;
            infoRectValue.Height = width;
            infoRectValue.Location = rectLocation.Subtract(width / 2);

            infoRect = infoRectValue;
        }

        public MainShapeLineModel MainShapeLineModel
        {
            get;
        }

        private Pen ShadowPen
        {
            get;
        }

        public int ZIndex
        {
            get { return MainShapeLineModel.ZIndex; }
        }

        /// <summary>
        /// The fillBrush argument is not used; both passes use StandardFillBrush. The white shadow
        /// pen is drawn first, so the main pen sits on top of it.
        /// </summary>
        public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            base.Draw(drawingContext, this.StandardFillBrush, this.ShadowPen);
            base.Draw(drawingContext, this.StandardFillBrush, pen);

            if (this.shapeCurveTypeRect.HasValue)
            {
                // A white square is laid down first and the curve-type brush is drawn over it.
                // This keeps the marker's look the same whatever lies beneath it.
                drawingContext.DrawRectangle(Brushes.White, null, this.shapeCurveTypeRect.Value);
                drawingContext.DrawRectangle(GeometryHelpers.ShapeCurveTypeUserDefinedBrush, null, this.shapeCurveTypeRect.Value);
            }

            // The error marker is drawn last, so it stays above the line and any curve-type
            // marker.
            if (this.errorRect.HasValue)
            {
                drawingContext.DrawRectangle(GeometryHelpers.ErrorBrush, null, this.errorRect.Value);
            }
        }

        public override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            DrawingVisualToolTipHelper.InitScreenTipOfMainLine(screenTip, MainShapeLineModel);
        }

        /// <summary>
        /// Maps every rasterized position the same way as the constructor: InvertY, then scale by
        /// the cell size, then add the flipped anchor offset.
        /// </summary>
        internal override void CreateGeometry()
        {
            var ndAreaCellSize = VisualHostBase.NdAreaCellSize;
            var offsetToUiZero = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
            offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;

            var lineGeometry = new StreamGeometry();

            using (var context = lineGeometry.Open())
            {
                // First() throws on an empty sequence, so the model must hold at least one
                // rasterized position. The figure is filled but not closed, so the line does not
                // join its ends.
                context.BeginFigure(MainShapeLineModel.RasterizedInfos.First().Position
                    .InvertY()
                    .Multiply(ndAreaCellSize)
                    .Addition(offsetToUiZero), true, false);

                // PolyLineTo gets every position, including the first one again. That adds only a
                // zero-length first segment.
                context.PolyLineTo(MainShapeLineModel.RasterizedInfos
                    .Select(d => d.Position
                        .InvertY()
                        .Multiply(ndAreaCellSize)
                        .Addition(offsetToUiZero))
                    .ToList(), true, false);
            }

            lineGeometry.Freeze();
            Geometry = lineGeometry;
        }

        public override void DrawingVisualStateOnDrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
        {
            base.DrawingVisualStateOnDrawingStateChanged(sender, drawingVisualStateKind);

            if (sender is DrawingVisualState drawingVisualState && drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                // Forwards only the hover flag, so the line's entry in the shape table highlights
                // together with the line.
                MainShapeLineModel.TableItemShapeLineViewModel.SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }
    }
}
