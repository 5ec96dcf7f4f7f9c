using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Extensions;
using Phx.Extensions.Controls;
using Phx.Extensions.UI;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.BasicControls.Controls.Elements;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.Data.PatternData.DependencyObject;
using Phx.Extensions.Collections.Specialized;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.UI.BasicControls;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.BackgroundLayouts;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.Controls.Elements;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    /// <summary>Grasper for grading points group in a graded shape.</summary>
    internal sealed class GradingPointsGroupGrasper : DrawingVisualMoveable
    {
        /// <summary>The width of grasper geometry in view scale needs to be adapted to current zooming.</summary>
        private const double GeometryWidthNonScalable = 6;

        /// <summary>Gets or sets the bounding rect which is used for hit testing.</summary>
        private Rect boundingRect;

        /// <summary>Initializes a new instance of the <see cref="GradingPointsGroupGrasper"/> class.</summary>
        /// <param name="zoomValue">Value of the zoom factor.</param>
        /// <param name="zoomRescalingFactor">The zoom rescaling factor to be used for consistent scaling of pen thickness or other objects not in stitch or view unit.</param>
        /// <param name="visualOffsetOfDrawingVisuals">The offset of the drawing visuals, to adapt to the position of top left corner or scrolling.</param>
        /// <param name="rotationAngle">The rotation angle of gks view.</param>
        /// <param name="gradingPointsGroupViewModel">The grading points group view model.</param>
        /// <param name="gradingPointGroupingGrasperPositions">The grasper position to be created.</param>
        internal GradingPointsGroupGrasper(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            GradingPointsGroupViewModel gradingPointsGroupViewModel,
            GradingPointGroupingGrasperPositions gradingPointGroupingGrasperPositions)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, gradingPointsGroupViewModel)
        {
            // Both values must be set before CreateGeometries and SetCursor, which switch on the
            // position and read the view model's rect.
            GradingPointsGroupViewModel = gradingPointsGroupViewModel;
            GradingPointGroupingGrasperPositions = gradingPointGroupingGrasperPositions;
            // Graspers move freely in both directions, unlike the group frame, which reads its
            // direction from the view model.
            MovingFixedDirectionType = FixedDirectionType.None;
            StandardPenBrush = Brushes.CornflowerBlue;
            MouseOverSelectedThickness = 1;
            CreateGeometries();
            SetCursor();
            // The fill brush is set after the geometry is built; the fill restyle only replaces a
            // non-null incoming brush.
            StandardFillBrush = Brushes.LightSkyBlue;
            InitiateDrawing();
        }

        /// <summary>
        /// Gets or sets the fixed direction type when moving shapes,
        /// especially needed for whole shape outline and its grasper.
        /// </summary>
        public override FixedDirectionType MovingFixedDirectionType { get; set; }

        /// <summary>Gets or sets the types of the cursor.</summary>
        internal Cursor Cursor { get; set; }

        /// <summary>Gets or sets the positions of the grading point group grasper in terms of alignment in to bounding rectangle.</summary>
        internal GradingPointGroupingGrasperPositions GradingPointGroupingGrasperPositions { get; }

        /// <summary>Gets or sets the grading points group view model.</summary>
        internal GradingPointsGroupViewModel GradingPointsGroupViewModel { get; set; }

        /// <summary>Moves the visual grasper relative to the top left corner of the shape.</summary>
        /// <param name="newPosition">New position in the view.</param>
        public override void MoveAbsoluteTo(Point newPosition)
        {
            // The transform is replaced before the base move so the next draw pushes the new
            // offset.
            TranslateTransform = new TranslateTransform(newPosition.X, newPosition.Y);
            base.MoveAbsoluteTo(newPosition);
           
            // no special move adaptions for grading needed
        }

        /// <summary>Creates the geometries.</summary>
        internal override void CreateGeometries()
        {
            // The handle keeps a fixed 6 screen units regardless of zoom; at zoom 3 it is 2 view
            // units wide, and subtracting 1 centres it on its anchor point.
            var outlineWidth = GeometryWidthNonScalable / ZoomValue;
            var outlineWidtHalves = outlineWidth / 2;
            Point point;
            switch (GradingPointGroupingGrasperPositions)
            {
                // None and All have no single handle location, so they get an empty rect and are
                // never visible or hit.
                case GradingPointGroupingGrasperPositions.None:
                    boundingRect = new Rect();
                    return;

                case GradingPointGroupingGrasperPositions.BottomLeft:
                    point = GradingPointsGroupViewModel.BoundingRect.BottomLeft.Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.BottomMiddle:
                    // Centre handles use the midpoint of the relevant edge; a rect from x 10 to 30
                    // at bottom y 50 puts this anchor at (20, 50) before centring.
                    point = new Point((GradingPointsGroupViewModel.BoundingRect.BottomLeft.X + GradingPointsGroupViewModel.BoundingRect.BottomRight.X) / 2, GradingPointsGroupViewModel.BoundingRect.BottomLeft.Y).Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.BottomRight:
                    point = GradingPointsGroupViewModel.BoundingRect.BottomRight.Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.MiddleLeft:
                    point = new Point(GradingPointsGroupViewModel.BoundingRect.TopLeft.X, (GradingPointsGroupViewModel.BoundingRect.TopLeft.Y + GradingPointsGroupViewModel.BoundingRect.BottomLeft.Y) / 2).Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.MiddleRight:
                    point = new Point(GradingPointsGroupViewModel.BoundingRect.TopRight.X, (GradingPointsGroupViewModel.BoundingRect.TopLeft.Y + GradingPointsGroupViewModel.BoundingRect.BottomLeft.Y) / 2).Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.TopLeft:
                    point = GradingPointsGroupViewModel.BoundingRect.TopLeft.Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.TopMiddle:
                    point = new Point((GradingPointsGroupViewModel.BoundingRect.TopRight.X + GradingPointsGroupViewModel.BoundingRect.TopLeft.X) / 2, GradingPointsGroupViewModel.BoundingRect.TopLeft.Y).Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.TopRight:
                    point = GradingPointsGroupViewModel.BoundingRect.TopRight.Subtract(outlineWidtHalves);
                    break;

                case GradingPointGroupingGrasperPositions.All:
                    boundingRect = new Rect();
                    return;

                default:
                    boundingRect = new Rect();
                    return;
            }

            // Every positioned handle is a square of the zoom-scaled width whose centre lies on
            // its anchor point.
            boundingRect = new Rect(point, new Size(outlineWidth, outlineWidth));
        }
        /// <summary>Draws the Component.</summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="fillBrush">The fill brush.</param>
        /// <param name="pen">The pen.</param>
        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // The pushed transform is not popped here, so later drawing in the same context is
            // also shifted.
            drawingContext.PushTransform(TranslateTransform);
            drawingContext.DrawRectangle(fillBrush, pen, boundingRect);
        }

        /// <summary>Restyles the visual state based fill brush.</summary>
        /// <param name="fillBrush">The fill brush.</param>
        internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
        {
            // A null incoming brush is left as it is, so a grasper without fill stays unfilled in
            // every state.
            if (fillBrush != null)
            {
                if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
                {
                    fillBrush = ColorResource.MouseOverSelected;
                }
                else if (DrawingVisualState.IsMouseOver)
                {
                    // The clone lets the opacity be changed without affecting the shared colour
                    // resource.
                    fillBrush = ColorResource.SelectedAlternative.Clone();
                    fillBrush.Opacity = 0.4;
                }
                else if (DrawingVisualState.IsDrawingEcho)
                {
                    fillBrush = ColorResource.DrawingEchoFill;
                }
                else if (DrawingVisualState.IsTarget)
                {
                    fillBrush = ColorResource.ActionValidTargetFill;
                }
                else if (DrawingVisualState.IsInactive)
                {
                    fillBrush = ColorResource.Transparent;
                }
                else if (DrawingVisualState.IsSelected)
                {
                    fillBrush = ColorResource.SelectedAlternative;
                }
                else if (DrawingVisualState.IsRelated)
                {
                    fillBrush = ColorResource.RelatedFill;
                }
                else
                {
                    fillBrush = StandardFillBrush;
                }
            }
        }

        /// <summary>Restyles the visual state based pen.</summary>
        /// <param name="currentPen">The current pen.</param>
        internal override void RestyleVisualStateBasedPen(Pen currentPen)
        {
            // The pen rules repeat those of the group frame so a handle and its frame change
            // colour together.
            if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
            {
                currentPen.Brush = StandardFillBrush == null ? ColorResource.MouseOverSelected : ColorResource.SelectedBorder;
                currentPen.Thickness = MouseOverSelectedThickness / ZoomValue;
            }
            else if (DrawingVisualState.IsMouseOver)
            {
                if (StandardFillBrush == null)
                {
                    currentPen.Brush = ColorResource.StandardMouseOver;
                    currentPen.Thickness = MouseOverSelectedThickness / ZoomValue;
                }
                else
                {
                    currentPen.Brush = ColorResource.StandardMouseOverPen;
                }
            }
            else if (DrawingVisualState.IsSelected)
            {
                currentPen.Brush = StandardFillBrush == null ? ColorResource.SelectedAlternative : ColorResource.SelectedBorder;
                currentPen.Thickness = MouseOverSelectedThickness / ZoomValue;
            }
            else
            {
                // Thickness is reset first, so target and related states can then raise it to the
                // mouse-over thickness.
                currentPen.Thickness = DefaultThickness / ZoomValue;
                if (DrawingVisualState.IsTarget)
                {
                    currentPen.Brush = ColorResource.ActionValidTargetFill;
                    if (StandardFillBrush == null) { currentPen.Thickness = MouseOverSelectedThickness / ZoomValue; }
                }
                else if (DrawingVisualState.IsDrawingEcho)
                {
                    currentPen.Brush = ColorResource.DrawingEchoBorder;
                }
                else if (DrawingVisualState.IsInactive)
                {
                    currentPen.Brush = Brushes.Gray;
                }
                else if (DrawingVisualState.IsRelated)
                {
                    currentPen.Brush = ColorResource.Related;
                    if (StandardFillBrush == null) { currentPen.Thickness = MouseOverSelectedThickness / ZoomValue; }
                }
                else
                {
                    currentPen.Brush = StandardPenBrush;
                }
            }
        }

        /// <summary>Sets the cursor to be used when mouse is over the grasper.</summary>
        private void SetCursor()
        {
            // Opposite corners share a diagonal cursor and opposite edges share an axis cursor;
            // None, All and unknown positions leave the cursor unset.
            switch (GradingPointGroupingGrasperPositions)
            {
                case GradingPointGroupingGrasperPositions.BottomLeft:
                case GradingPointGroupingGrasperPositions.TopRight:
                    Cursor = MouseCursorResource.ResizeDiagonalRightTop;
                    break;
                case GradingPointGroupingGrasperPositions.TopMiddle:
                case GradingPointGroupingGrasperPositions.BottomMiddle:
                    Cursor = MouseCursorResource.ResizeVertical;
                    break;
                case GradingPointGroupingGrasperPositions.BottomRight:
                case GradingPointGroupingGrasperPositions.TopLeft:
                    Cursor = MouseCursorResource.ResizeDiagonalRightBottom;
                    break;
                case GradingPointGroupingGrasperPositions.MiddleLeft:
                case GradingPointGroupingGrasperPositions.MiddleRight:
                    Cursor = MouseCursorResource.ResizeHorizontal;
                    break;
            }
        }
    }
}
