/*
 * Draws the grading points of a main shape line: a square for ordinary points and an arrow-like
 * pentagon for the last grading point. The pentagon's direction depends on which half the point
 * lies in. When the view model reports a point deviation, an error-filled square marks the
 * deviation position. While the point is hovered, related, selected or echoed, a dotted relation
 * line joins that square to the point. The relation pen follows zoom and visual-state brush
 * changes. Both concrete classes build their geometries and start drawing in their constructors.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal abstract class MainShapeLinePointBase : GradingPointBase
    {
        /// <summary>
        /// Relation line thickness in screen units; it is divided by ZoomValue wherever it is set,
        /// giving 1 at zoom 2.
        /// </summary>
        internal const double RelationPenThickness = 2;
        /// <summary>
        /// Half the side of a point symbol before ZoomRescalingFactor; at a factor of 1 a square is
        /// 1.2 wide, the same as DeviationRectSize.
        /// </summary>
        private const double HalfGeometryWidth = 0.6;

        private static readonly Size DeviationRectSize = new Size(1.2, 1.2);

        private readonly Pen relationPen;
        private Rect pointDeviationRect;

        internal MainShapeLinePointBase(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            MainShapeLinePointViewModel mainShapeLinePointViewModel)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, mainShapeLinePointViewModel)
        {
            MainShapeLinePointViewModel = mainShapeLinePointViewModel;

            relationPen = new Pen(ColorResource.StandardBlack, RelationPenThickness / ZoomValue)
            {
                DashStyle = DashStyles.Dot
            };

            // Points of completion lines are filled with the same aquamarine that MainShapeLine
            // uses for the line itself.
            if (mainShapeLinePointViewModel.TableItemShapeLineViewModel.IsCompletionLine)
            {
                StandardFillBrush = Brushes.MediumAquamarine;
            }
        }

        internal MainShapeLinePointViewModel MainShapeLinePointViewModel { get; }

        public override void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
        {
            base.DrawingVisualState_DrawingStateChanged(sender, drawingVisualStateKind);

            if (sender is DrawingVisualState drawingVisualState && drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                ((IHighlightMouseOverInformation)MainShapeLinePointViewModel.TableItemShapeLineViewModel).SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }

        /// <summary>
        /// Builds a closed right triangle. It starts at a corner offset by the mirror factor and
        /// minus half the width, runs 2 times mirrorFactor back in X, then 2 times halfWidth down
        /// in Y. For half width 0.6, a point at (0,0) in the left half that is not the last point
        /// gives (0.6,-0.6), (-0.6,-0.6), (-0.6,0.6). For the last point the start X is mirrored.
        /// </summary>
        protected override Geometry CreateMirroringGeometry()
        {
            var halfWidth = HalfGeometryWidth * ZoomRescalingFactor;

            var streamGeometry = new StreamGeometry();

            double mirrorFactor;

            if (GksGradingPointViewModel.IsCurrentPointLocationLeftHalf)
            {
                mirrorFactor = halfWidth;
            }
            else
            {
                mirrorFactor = -halfWidth;
            }

            Point startPoint;
            if (GksGradingPointViewModel.IsLastGradingPoint)
            {
                startPoint = UiPointInCmOrStitches.Addition(-mirrorFactor, -halfWidth);
            }
            else
            {
                startPoint = UiPointInCmOrStitches.Addition(mirrorFactor, -halfWidth);
            }

            using (StreamGeometryContext context = streamGeometry.Open())
            {
                Point currentPoint = startPoint;
                context.BeginFigure(currentPoint, true, true);

                currentPoint = currentPoint.SubtractX(2 * mirrorFactor);
                context.LineTo(currentPoint, true, true);

                currentPoint = currentPoint.AdditionY(2 * halfWidth);
                context.LineTo(currentPoint, true, true);
            }

            // A frozen geometry cannot be changed afterwards and can be shared by WPF without
            // change tracking.
            streamGeometry.Freeze();

            return streamGeometry;
        }

        /// <summary>
        /// The base geometry is replaced by the point symbol. The deviation square is recomputed
        /// here, so it is rebuilt with every geometry rebuild. For a factor of 1 and a deviation of
        /// (3,2), the square is 1.2 wide with its corner at (2.4,-2.6) after the Y flip.
        /// </summary>
        internal override void CreateGeometries()
        {
            base.CreateGeometries();
            Geometry = CreatePointGeometry();

            if (MainShapeLinePointViewModel.IsPointDeviation)
            {
                pointDeviationRect.Size = DeviationRectSize.Multiply(ZoomRescalingFactor);
                var pointDeviationRectPoint = new Point(
                    MainShapeLinePointViewModel.DeviationPointInCm.X - pointDeviationRect.Width / 2,
                    MainShapeLinePointViewModel.DeviationPointInCm.Y.Invert() - pointDeviationRect.Height / 2);
                pointDeviationRect.Location = pointDeviationRectPoint;
            }
        }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            base.Draw(drawingContext, fillBrush, pen);

            // The deviation square is drawn after the point, bordered with the current state pen.
            if (MainShapeLinePointViewModel.IsPointDeviation)
            {
                drawingContext.DrawRectangle(ColorResource.ErrorFill, pen, pointDeviationRect);
                if (DrawingVisualState.IsMouseOver || DrawingVisualState.IsRelated || DrawingVisualState.IsSelected || DrawingVisualState.IsDrawingEcho)
                {
                    // The relation line runs from the Y-flipped deviation point, the same flip as
                    // the square, to the grading point.
                    drawingContext.DrawLine(relationPen, MainShapeLinePointViewModel.DeviationPointInCm.InvertY(), UiPointInCmOrStitches);
                }
            }
        }

        internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            ToolTipHelper.InitScreenTipOfShapeLinePoint(screenTip, MainShapeLinePointViewModel);
        }

        internal override void RestyleVisualStateBasedPen(Pen pen)
        {
            base.RestyleVisualStateBasedPen(pen);
            // The null check covers calls made before this constructor has assigned relationPen.
            if (relationPen is not null)
            {
                relationPen.Brush = pen.Brush;
            }
        }

        /// <summary>
        /// Only the relation pen's thickness is zoom-dependent here; its brush follows
        /// RestyleVisualStateBasedPen.
        /// </summary>
        internal override void ZoomChanged()
        {
            base.ZoomChanged();
            relationPen.Thickness = RelationPenThickness / ZoomValue;
        }

        /// <summary>
        /// Point (0,0) in the left half with half width 0.6 traces (0,0), (-0.6,-0.6), (-1.8,-0.6),
        /// (-1.8,0.6), (-0.6,0.6), then closes. The result is a pentagon pointing at the point. In
        /// the right half the shape is mirrored in X.
        /// </summary>
        private Geometry CreatePointGeometry()
        {
            var halfWidth = HalfGeometryWidth * ZoomRescalingFactor;
            // Last grading point gets a flat grading point with pivot on the exact point of the grading point.
            if (GksGradingPointViewModel.IsLastGradingPoint)
            {
                var streamGeometry = new StreamGeometry { FillRule = FillRule.EvenOdd };
                double mirrorFactor = GksGradingPointViewModel.IsCurrentPointLocationLeftHalf ? halfWidth : -halfWidth;
                using (StreamGeometryContext context = streamGeometry.Open())
                {
                    Point currentPoint = UiPointInCmOrStitches;
                    context.BeginFigure(currentPoint, true, true);

                    currentPoint = currentPoint.Subtract(mirrorFactor, halfWidth);
                    context.LineTo(currentPoint, true, false);

                    currentPoint = currentPoint.SubtractX(2 * mirrorFactor);
                    context.LineTo(currentPoint, true, false);

                    currentPoint = currentPoint.AdditionY(2 * halfWidth);
                    context.LineTo(currentPoint, true, false);

                    currentPoint = currentPoint.AdditionX(2 * mirrorFactor);
                    context.LineTo(currentPoint, true, false);
                }

                streamGeometry.Freeze();

                return streamGeometry;
            }
            else
            {
                // Ordinary points get a square centered on the point, from minus half width to
                // plus half width on both axes.
                var rectangleGeometry = new RectangleGeometry();

                Rect infoRect = new Rect(UiPointInCmOrStitches.Subtract(new Point(halfWidth, halfWidth)), UiPointInCmOrStitches.Addition(halfWidth, halfWidth));
                rectangleGeometry.Rect = infoRect;
                rectangleGeometry.Freeze();
                return rectangleGeometry;
            }
        }
    }

    /// <summary>
    /// Geometries and drawing start only after the base constructor has set the view model and
    /// relation pen.
    /// </summary>
    internal sealed class MainShapeLinePointMoveable : MainShapeLinePointBase
    {
        internal MainShapeLinePointMoveable(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            MainShapeLinePointViewModel mainShapeLinePointViewModel)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, mainShapeLinePointViewModel)
        {
            CreateGeometries();
            InitiateDrawing();
        }
    }

    internal sealed class MainShapeLinePointUnmoveable : MainShapeLinePointBase
    {
        internal MainShapeLinePointUnmoveable(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            MainShapeLinePointViewModel mainShapeLinePointViewModel)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, mainShapeLinePointViewModel)
        {
            CreateGeometries();
            InitiateDrawing();
        }
    }
}
