/*
 * Abstract base for drawn grading points. It holds the point's drawn position, works out in which
 * directions the point may be moved, picks its standard colours, and draws the point with its
 * mirror, axis and dependency marks. The constructor runs Init, which takes the Y-inverted
 * position from GksGradingPointViewModel, creates only the pens the point needs, looks up its
 * group, derives MovingFixedDirectionType and sets the brushes. Changing
 * IsIgnoreGroupFixingForMoveAction recomputes the fixed direction, and a changed direction
 * refreshes both brushes. Subclasses supply the mirror geometry, and MoveAbsoluteTo moves the
 * point and rebuilds its geometry.
 */
using System.Windows;
using System.Windows.Media;

using ActiproSoftware.Windows.Media;

using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Extensions.UI;

using Color = System.Windows.Media.Color;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal abstract class GradingPointBase : DrawingVisualSelectable, IZIndexed, IMoveableItem
    {
        private bool isIgnoreGroupFixingForMoveAction;
        private FixedDirectionType movingFixedDirectionType;

        internal GradingPointBase(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, GksGradingPointViewModel gksGradingPointViewModel)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, gksGradingPointViewModel)
        {
            Init();
        }

        #region Properties

        /// <summary>
        /// Created only when the point has an orientation dependency; otherwise null.
        /// </summary>
        protected Pen OrientationDependencyPen { get; set; }

        /// <summary>
        /// Created only when the point has a symmetry axis; otherwise null.
        /// </summary>
        protected Pen SymmetryAxisPen { get; set; }

        internal Geometry DrawingMirroringGeometry { get; set; }

        /// <summary>
        /// Casts the view model held by the base class back to the type this class's constructor
        /// received.
        /// </summary>
        internal GksGradingPointViewModel GksGradingPointViewModel => (GksGradingPointViewModel)SingleShapePartViewModelBase;

        internal ITableItemGradingPointGroupingViewModel GradingPointGroupingViewModel { get; set; }

        internal bool IsIgnoreGroupFixingForMoveAction
        {
            get => isIgnoreGroupFixingForMoveAction;
            // There is no equality check, so every assignment recomputes the moving direction and
            // restarts drawing.
            set
            {
                isIgnoreGroupFixingForMoveAction = value;
                SetMovingFixedDirectionType();
                InitiateDrawing();
            }
        }

        /// <summary>
        /// Drawn position with Y already inverted from the view model's absolute position;
        /// MoveAbsoluteTo overwrites it.
        /// </summary>
        internal Point UiPointInCmOrStitches { get; set; }

        #endregion

        #region Delegates

        public FixedDirectionType MovingFixedDirectionType
        {
            get => movingFixedDirectionType;
            set
            {
                // The brushes depend on IsMovingFixed, so they are refreshed only when the
                // direction actually changes.
                if (movingFixedDirectionType == value)
                    return;

                movingFixedDirectionType = value;
                InitStandardPenBrush();
                InitStandardFillBrush();
            }
        }

        public bool IsMovingFixed => MovingFixedDirectionType == FixedDirectionType.FullFixed;

        #endregion

        #region IMoveableItem

        public void MoveAbsoluteTo(Point newPosition)
        {
            // Only the drawn position moves here; the view model is not updated.
            UiPointInCmOrStitches = newPosition;
            CreateGeometries();
            InitiateDrawing();
        }

        #endregion

        #region IZIndexed

        public int ZIndex
        {
            get => GksGradingPointViewModel.ZIndex;
            // Writes are ignored; the order always comes from the view model.
            set { }
        }

        #endregion

        #region Method(s)

        protected void DrawOrientationDependency(DrawingContext drawingContext, Pen pen)
        {
            // Stitch count offset multiplied by zoom
            double stitchOffset = 0.8 * ZoomRescalingFactor;
            double offset = 2 * ZoomRescalingFactor;

            // A horizontal dependency draws two short horizontal lines above and below the point.
            // With ZoomRescalingFactor 1 and the point at (10,10), the lines run from x 8 to 12 at
            // y 9.2 and at y 10.8.
            if (GksGradingPointViewModel.HasHorizontalOrientationDependency)
            {
                // The dependency pen takes the brush of the pen passed in, so the marks follow the
                // state colour the caller chose.
                OrientationDependencyPen.Brush = pen.Brush;
                drawingContext.DrawLine(OrientationDependencyPen, UiPointInCmOrStitches.SubtractY(stitchOffset).SubtractX(offset), UiPointInCmOrStitches.SubtractY(stitchOffset).AdditionX(offset));
                drawingContext.DrawLine(OrientationDependencyPen, UiPointInCmOrStitches.AdditionY(stitchOffset).SubtractX(offset), UiPointInCmOrStitches.AdditionY(stitchOffset).AdditionX(offset));
            }

            if (GksGradingPointViewModel.HasVerticalOrientationDependency)
            {
                // A vertical dependency mirrors this with two vertical lines at x ±0.8, each 4
                // scaled units long.
                OrientationDependencyPen.Brush = pen.Brush;
                drawingContext.DrawLine(OrientationDependencyPen, UiPointInCmOrStitches.SubtractY(offset).SubtractX(stitchOffset), UiPointInCmOrStitches.AdditionY(offset).SubtractX(stitchOffset));
                drawingContext.DrawLine(OrientationDependencyPen, UiPointInCmOrStitches.SubtractY(offset).AdditionX(stitchOffset), UiPointInCmOrStitches.AdditionY(offset).AdditionX(stitchOffset));
            }
        }

        protected void DrawSymmetryDependency(DrawingContext drawingContext, Pen pen)
        {
            // Axis marks are 6 scaled units long and centred on the point.
            double separationLinesOffset = 3 * ZoomRescalingFactor;

            if (GksGradingPointViewModel.HasVerticalSymmetryAxis)
            {
                SymmetryAxisPen.Brush = pen.Brush;
                drawingContext.DrawLine(SymmetryAxisPen, UiPointInCmOrStitches.SubtractY(separationLinesOffset), UiPointInCmOrStitches.AdditionY(separationLinesOffset));
            }

            if (GksGradingPointViewModel.HasHorizontalSymmetryAxis)
            {
                SymmetryAxisPen.Brush = pen.Brush;
                drawingContext.DrawLine(SymmetryAxisPen, UiPointInCmOrStitches.SubtractX(separationLinesOffset), UiPointInCmOrStitches.AdditionX(separationLinesOffset));
            }
        }

        internal override void CreateGeometries()
        {
            // Mirror geometry is built only for mirrored points; otherwise
            // DrawingMirroringGeometry keeps whatever value it held.
            if (GksGradingPointViewModel.IsMirroredOnVerticalOriginAxis || GksGradingPointViewModel.IsMirroredOnOptionalAxis)
            {
                DrawingMirroringGeometry = CreateMirroringGeometry();
            }
        }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            if (DrawingMirroringGeometry != null)
            {
                // When a mirror is present, only the last grading point keeps the real fill on its
                // own geometry. Other points get the transparent mirroring brush, while the mirror
                // geometry always gets the real fill.
                Brush drawingPointFillBrush = GksGradingPointViewModel.IsLastGradingPoint ? fillBrush : ColorResource.GradingPointMirroringTransparent;
                base.Draw(drawingContext, drawingPointFillBrush, pen);
                drawingContext.DrawGeometry(fillBrush, pen, DrawingMirroringGeometry);
            }
            else
            {
                base.Draw(drawingContext, fillBrush, pen);
            }

            // Axis and dependency marks are drawn after the point so they sit on top of it.
            DrawSymmetryDependency(drawingContext, pen);

            DrawOrientationDependency(drawingContext, pen);

            if (GradingPointGroupingViewModel != null && GksGradingPointViewModel.TableItemGradingPointViewModel.IsGrouped)
            {
                // The key is formatted with "#,#", so 1234 shows as 1,234 in an English culture
                // and a key of 0 prints as an empty string. A font size of 9 / ZoomValue keeps the
                // on-screen size constant (4.5 at zoom 2). The text uses the fill colour while
                // hovered or selected and black otherwise.
                FormattedText groupNoOfGradingPoint =
                    new FormattedText(
                        $"{((ITableItemRefBaseViewModel)GradingPointGroupingViewModel).Key.Key:#,#}",
                        System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.SemiBold,
                            FontStretches.Normal),
                        9 / ZoomValue,
                        DrawingVisualState.IsMouseOver || DrawingVisualState.IsSelected ? fillBrush : System.Windows.Media.Brushes.Black,
                        BasicControls.Helpers.VisualHelperClass.PixelsPerDip);


                // The number sits 3 screen units right of and 10 above the bottom-right corner of
                // the point geometry, with both offsets divided by ZoomValue.
                drawingContext.DrawText(groupNoOfGradingPoint, Geometry.Bounds.BottomRight.Addition(new Point( 3 / ZoomValue,  -10 / ZoomValue)));
            }
        }

        /// <summary>
        /// Called from CreateGeometries only when the point is mirrored on the vertical origin axis
        /// or on the optional axis.
        /// </summary>
        protected abstract Geometry CreateMirroringGeometry();

        /// <summary>
        /// This runs from the base constructor, so an override executes before the derived class's
        /// constructor body.
        /// </summary>
        internal virtual void Init()
        {
            UiPointInCmOrStitches = GksGradingPointViewModel.AbsolutePositionInCmOrStitches.InvertY();

            CreateDependencyPens(GksGradingPointViewModel);

            if (GksGradingPointViewModel.TableItemGradingPointViewModel != null)
            {
                GradingPointGroupingViewModel = GksGradingPointViewModel.TableItemGradingPointViewModel.GetGradingPointGroupingViewModel();
            }

            // If the computed direction equals the field's current value, the setter skips the
            // brush refresh, so the brushes are initialised explicitly below.
            SetMovingFixedDirectionType();

            InitStandardPenBrush();
            InitStandardFillBrush();
            // Later brush refreshes only change StandardPenBrush, so the visible pen gets its
            // brush here.
            CurrentPen.Brush = StandardPenBrush;
        }

        internal virtual void SetMovingFixedDirectionType()
        {
            // When group fixing is ignored, the point's fixing relative to its group applies, and
            // group membership alone does not fix the point.
            if (IsIgnoreGroupFixingForMoveAction)
            {
                bool isHorizontalFixed = GksGradingPointViewModel.FixedDirectionTypeOfRelativeMovingInsideGroup == FixedDirectionType.FullFixed || GksGradingPointViewModel.FixedDirectionTypeOfRelativeMovingInsideGroup == FixedDirectionType.HorizontalFixed;
                bool isVerticalFixed = GksGradingPointViewModel.FixedDirectionTypeOfRelativeMovingInsideGroup == FixedDirectionType.FullFixed || GksGradingPointViewModel.FixedDirectionTypeOfRelativeMovingInsideGroup == FixedDirectionType.VerticalFixed;

                // The two flags combine into one value: both give FullFixed, one gives that single
                // direction, and none gives Free.
                MovingFixedDirectionType = isHorizontalFixed && isVerticalFixed ? FixedDirectionType.FullFixed : isHorizontalFixed ? FixedDirectionType.HorizontalFixed : isVerticalFixed ? FixedDirectionType.VerticalFixed : FixedDirectionType.Free;
            }
            else
            {
                // Otherwise the point's own fixing applies and a grouped point counts as fixed
                // both ways. So a grouped HorizontalFixed point becomes FullFixed and cannot move
                // at all.
                bool isHorizontalFixed = GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.FullFixed || GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.HorizontalFixed;
                bool isVerticalFixed = GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.FullFixed || GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.VerticalFixed;

                if (!IsIgnoreGroupFixingForMoveAction)
                {
                    isHorizontalFixed |= GksGradingPointViewModel.TableItemGradingPointViewModel?.IsGrouped == true;
                    isVerticalFixed |= GksGradingPointViewModel.TableItemGradingPointViewModel?.IsGrouped == true;
                }

                MovingFixedDirectionType = isHorizontalFixed && isVerticalFixed ? FixedDirectionType.FullFixed : isHorizontalFixed ? FixedDirectionType.HorizontalFixed : isVerticalFixed ? FixedDirectionType.VerticalFixed : FixedDirectionType.Free;
            }
        }

        internal override void ZoomChanged()
        {
            if (SymmetryAxisPen != null)
            {
                // A thickness of 1 / ZoomValue keeps the marks one screen unit wide, for example
                // 0.25 at zoom 4.
                SymmetryAxisPen.Thickness = 1 / ZoomValue;
            }

            if (OrientationDependencyPen != null)
            {
                OrientationDependencyPen.Thickness = 1 / ZoomValue;
            }

            base.ZoomChanged();
        }

        private void CreateDependencyPens(IGksGradingPoint gksGradingPoint)
        {
            // Creates the dependency strechers
            if (gksGradingPoint.HasHorizontalSymmetryAxis || gksGradingPoint.HasVerticalSymmetryAxis)
            {
                // Dash pattern 10,3,3,3 (in pen thicknesses) gives a long dash, gap, short dash,
                // gap. The brown brush is replaced by the caller's pen brush whenever the axis is
                // drawn.
                SymmetryAxisPen = new Pen { Brush = Brushes.Brown, Thickness = 1 / ZoomValue,
                    DashStyle = new DashStyle { Dashes = new() { 10, 3, 3, 3 } }
                };
            }

            if (gksGradingPoint.HasHorizontalOrientationDependency || gksGradingPoint.HasVerticalOrientationDependency)
            {
                // Dashes and gaps are two pen thicknesses each. The yellow brush is replaced by
                // the caller's pen brush at draw time.
                OrientationDependencyPen = new Pen { Brush = Brushes.Yellow, Thickness = 1 / ZoomValue,
                    DashStyle = new DashStyle { Dashes = new() { 2, 2 } }
                };
            }
        }

        private void InitStandardFillBrush()
        {
            // The fill follows the point's own fixing, not MovingFixedDirectionType, and the
            // checks run in priority order. Only a fully fixed point gets the fixed colour, even
            // if it is mirrored, and a grouped point turns yellow unless group fixing is ignored.
            bool isHorizontalFixed = GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.FullFixed || GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.HorizontalFixed;
            bool isVerticalFixed = GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.FullFixed || GksGradingPointViewModel.FixedDirectionTypeOfPoint == FixedDirectionType.VerticalFixed;
            FixedDirectionType fixedDirectionType = isHorizontalFixed && isVerticalFixed ? FixedDirectionType.FullFixed : isHorizontalFixed ? FixedDirectionType.HorizontalFixed : isVerticalFixed ? FixedDirectionType.VerticalFixed : FixedDirectionType.Free;
            if (fixedDirectionType == FixedDirectionType.FullFixed)
            {
                StandardFillBrush = ColorResource.ShapePointFixed;
            }
            else if (!IsIgnoreGroupFixingForMoveAction && GksGradingPointViewModel.TableItemGradingPointViewModel != null && GksGradingPointViewModel.TableItemGradingPointViewModel.IsGrouped)
            {
                StandardFillBrush = System.Windows.Media.Brushes.Yellow;
            }
            else if (GksGradingPointViewModel.IsMirroredOnVerticalOriginAxis)
            {
                StandardFillBrush = ColorResource.ShapePointFillStandard;
            }
            else if (GksGradingPointViewModel.IsMirroredOnOptionalAxis)
            {
                StandardFillBrush = ColorResource.ShapePointFillOptionalMirrored;
            }
            else
            {
                StandardFillBrush = ColorResource.ShapePointFillUnMirrored;
            }
        }

        /// <summary>
        /// IsMovingFixed includes group fixing, so a grouped point gets the fixed border colour
        /// while its fill stays yellow.
        /// </summary>
        private void InitStandardPenBrush()
        {
            // In the moving-fixed case the pen brush takes the fixed colour.
            if (IsMovingFixed)
            {
                StandardPenBrush = ColorResource.ShapePointFixed;
            }
            else if (GksGradingPointViewModel.IsMirroredOnVerticalOriginAxis)
            {
                StandardPenBrush = ColorResource.ShapePointBorderMirrored;
            }
            else if (GksGradingPointViewModel.IsMirroredOnOptionalAxis)
            {
                StandardPenBrush = ColorResource.ShapePointBorderOptionalMirrored;
            }
            else
            {
                StandardPenBrush = ColorResource.ShapePointBorderUnMirrored;
            }
        }

        #endregion
    }
}
