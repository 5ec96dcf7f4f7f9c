/*
 * Draws a grading points group as a dashed cornflower-blue rectangle around the view model's
 * bounding rect, labelled "G: " plus the group's key. MoveAbsoluteTo sets the TranslateTransform
 * that Draw pushes before drawing, so the rectangle and label share one translated space. Fill and
 * pen are restyled in place from the DrawingVisualState flags, with thicknesses and text sizes
 * divided by ZoomValue so they keep a constant on-screen size. The constructor sets brushes, dash
 * style and thickness before it calls InitiateDrawing.
 */
using System.Globalization;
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
using Phx.Components.UI.BasicControls.Controls;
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
    /// <summary>Groups graded points in a graded shape.</summary>
    internal sealed class GradingPointsGroup : DrawingVisualMoveable
    {
        /// <summary>Gets or sets the bounding rect which is used for drawing.</summary>
        public Rect boundingRect;

        /// <summary>Initializes a new instance of the <see cref="GradingPointsGroup"/> class.</summary>
        /// <param name="zoomValue">zoom value</param>
        /// <param name="zoomRescalingFactor">zoom rescaling factor</param>
        /// <param name="visualOffsetOfDrawingVisuals">offset of drawing visuals.</param>
        /// <param name="rotationAngle">The rotation angle of gks view.</param>
        /// <param name="gradingPointsGroupViewModel">Represents a group of grading points in a gks single shape..</param>
        internal GradingPointsGroup(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, GradingPointsGroupViewModel gradingPointsGroupViewModel)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, gradingPointsGroupViewModel)
        {
            GradingPointsGroupViewModel = gradingPointsGroupViewModel;
            StandardPenBrush = Brushes.CornflowerBlue;
            // Equal dash and gap lengths of 2 give an even dotted outline that is set apart from
            // solid outlines.
            CurrentPen.DashStyle = new DashStyle { Dashes = new DoubleCollection { 2, 2 } };
            MouseOverSelectedThickness = 1;
            // Rect is a struct, so this is a snapshot taken at construction; later changes to the
            // view model's BoundingRect are not seen until this field is reassigned.
            boundingRect = GradingPointsGroupViewModel.BoundingRect;
            StandardFillBrush = Brushes.Transparent;
            InitiateDrawing();
        }

        public override FixedDirectionType MovingFixedDirectionType
        {
            get { return GradingPointsGroupViewModel.MovingFixedDirectionType; }
            // The setter discards the value, so the moving direction always comes from the view
            // model.
            set { }
        }

        /// <summary>Gets or sets the property which represents the related shape grading points group viewmodel.</summary>
        internal GradingPointsGroupViewModel GradingPointsGroupViewModel { get; set; }

        /// <summary>Move Absolute To.</summary>
        /// <param name="newPosition">New Position in the view</param>
        public override void MoveAbsoluteTo(Point newPosition)
        {
            // The transform is replaced rather than offset, so newPosition is an absolute
            // translation and not a delta.
            TranslateTransform = new TranslateTransform(newPosition.X, newPosition.Y);
            base.MoveAbsoluteTo(newPosition);
        }

        /// <summary>Draws the Component.</summary>
        /// <param name="drawingContext">The drawing context.</param>
        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            drawingContext.PushTransform(TranslateTransform);
            drawingContext.DrawRectangle(fillBrush, pen, boundingRect);
            
            // Only the label depends on the view model here; the rectangle is drawn from the
            // cached boundingRect.
            if (GradingPointsGroupViewModel != null)
            {
                // A size of 9 / ZoomValue renders as 9 pixels on screen; at zoom 2 it is 4.5 view
                // units. The text takes the pen's brush, so it follows the same state colours as
                // the outline.
                FormattedText formattedText = new(
                $"G: {GradingPointsGroupViewModel.TableItemGradingPointGroupingViewModel.Key.Key}",
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                9 / ZoomValue,
                pen.Brush, 
                VisualHelperClass.PixelsPerDip);

                // The label sits 10 pixels right of and 12 pixels above the top-left corner at any
                // zoom; at zoom 2 the shift is (5, -6) view units.
                Point textPoint = boundingRect.TopLeft.Addition((double)(10 / ZoomValue), (double)(-12 / ZoomValue));
                drawingContext.DrawText(formattedText, textPoint);
            }
        }

        internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            ToolTipHelper.InitScreenTipOfGradingPointsGroup(screenTip, GradingPointsGroupViewModel);
        }

        internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
        {
            // Order matters: the combined mouse-over-and-selected state is tested before drawing
            // echo, inactive and selected alone, so the first matching branch wins.
            if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
            {
                // The shared resource brush is cloned before its opacity is set, so other users of
                // ColorResource are left unchanged.
                fillBrush = ColorResource.MouseOverSelected.Clone();
                fillBrush.Opacity = 0.2;
            }
            else if (DrawingVisualState.IsDrawingEcho)
            {
                fillBrush = ColorResource.DrawingEchoFill;
            }
            else if (DrawingVisualState.IsInactive)
            {
                fillBrush = ColorResource.Transparent;
            }
            else if (DrawingVisualState.IsSelected)
            {
                fillBrush = ColorResource.SelectedAlternative.Clone();
                fillBrush.Opacity = 0.1;
            }
            else
            {
                // A null fill leaves the rectangle unfilled in DrawRectangle, so only the dashed
                // outline shows in the normal state.
                fillBrush = null;
            }
        }



        internal override void RestyleVisualStateBasedPen(Pen currentPen)
        {
            if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
            {
                // With the Transparent fill set in the constructor, StandardFillBrush is not null,
                // so this branch picks SelectedBorder.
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
                    // Only the brush changes here, so the pen keeps whatever thickness it already
                    // has.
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
                // The default thickness is set first, and the target and related branches below
                // may then raise it to MouseOverSelectedThickness.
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
                    // This falls back to the CornflowerBlue set in the constructor.
                    currentPen.Brush = StandardPenBrush;
                }
            }
        }
    }
}
