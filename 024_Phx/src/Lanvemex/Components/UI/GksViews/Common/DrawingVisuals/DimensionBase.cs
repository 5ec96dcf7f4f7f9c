/*
 * Base drawing for a dimension on a shape: a measured length drawn as geometry, dotted relation
 * lines to its two grading points, and a rotated text label. The constructor reads length,
 * orientation and start-point offset from the dimension view model once, and limits dragging to
 * the dimension's own axis. DimensionText, TextPositionPoint and TextRotateTransform are read by
 * Draw and set in CreateDimension overrides, which ZoomChanged calls before the base rebuilds
 * geometry and redraws. Pen restyling passes the state colour on to the relation pen and the text.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal class DimensionBase : DrawingVisualMoveable
    {
        internal const double RelationPenThickness = 2;
        internal static char forumulaChar = '\u01C5';
        internal static char stitchChar = '\u01c7';
        internal static char touringChar = '\u01c4';

        private readonly Pen relationPen;

        /// <summary>
        /// OffsetToStartPoint is stored through Invert() for horizontal dimensions and unchanged
        /// for vertical ones. The relation pen is dotted and 2 / zoom wide, so 0.5 at zoom 4.
        /// Setting VisualEdgeMode here replaces the Aliased mode set by the base constructor, which
        /// runs first.
        /// </summary>
        internal DimensionBase(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, DimensionViewModelBase dimensionViewModelBase) : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, dimensionViewModelBase)
        {
            DimensionLengthInCm = dimensionViewModelBase.DimensionLengthInCm;
            DimensionLengthInStitches = dimensionViewModelBase.DimensionLengthInStitches;
            DimensionViewModelBase = dimensionViewModelBase;
            IsHorizontal = dimensionViewModelBase.IsHorizontal;
            MovingFixedDirectionType = IsHorizontal ? FixedDirectionType.Horizontal : FixedDirectionType.Vertical;
            OffsetToStartPoint = IsHorizontal ? dimensionViewModelBase.OffsetToStartPoint.Invert() : dimensionViewModelBase.OffsetToStartPoint;

            relationPen = new Pen(ColorResource.DimensionStandard, RelationPenThickness / ZoomValue) { DashStyle = DashStyles.Dot };
            StandardPenBrush = ColorResource.DimensionStandard;
            ShowRelationLineToEndPoint = true;

            VisualEdgeMode = EdgeMode.Unspecified;
            VisualBitmapScalingMode = BitmapScalingMode.NearestNeighbor;

        }
        #region Properties

        /// <summary>
        /// The constructor sets Horizontal or Vertical, never Fixed, so IsMovingFixed stays false
        /// unless a caller assigns Fixed.
        /// </summary>
        public sealed override FixedDirectionType MovingFixedDirectionType { get; set; }

        protected FormattedText DimensionText { get; set; }

        protected Point TextPositionPoint { get; set; }

        protected RotateTransform TextRotateTransform { get; set; }

        internal double DimensionLengthInCm { get; set; }

        internal int DimensionLengthInStitches { get; set; }


        /// <summary>
        /// The same object the base receives as the part view model, kept here under its dimension
        /// type.
        /// </summary>
        internal DimensionViewModelBase DimensionViewModelBase
        {
            get;
        }

        /// <summary>
        /// When true, the second relation line ends at the mouse position instead of the end
        /// grading point.
        /// </summary>
        internal bool DoFollowTheMouse { get; set; }

        internal bool IsHorizontal { get; set; }

        internal double OffsetToStartPoint { get; set; }

        internal bool ShowRelationLineToEndPoint { get; set; }

        internal double ZoomDependentFontSize { get; set; }
        #endregion
        #region Methods

        /// <summary>
        /// Vertical dimensions rotate the text -90 degrees about rotatePoint. Horizontal ones get a
        /// 0-degree rotation, which leaves the text unchanged.
        /// </summary>
        protected RotateTransform CreateTextRotateTransform(Point rotatePoint)
        {
            int additionalTextRotationAngle = IsHorizontal ? 0 : -90;

            return new RotateTransform
            {
                Angle = additionalTextRotationAngle,
                CenterX = rotatePoint.X,
                CenterY = rotatePoint.Y
            };
        }

        internal virtual void CreateDimension()
        {
        }

        /// <summary>
        /// The base size is 9 in stitch view and 7 otherwise, raised by zoom band and then divided
        /// by ZoomValue. Example: stitch view at zoom 4 falls in the 3.8 band, 9 * 1.625 = 14.625,
        /// and divided by 4 that is about 3.66. Below zoom 1.9 no multiplier applies.
        /// </summary>
        internal virtual FormattedText CreateDimensionText(string dimensionText)
        {
            double fontSizeFactor = DimensionViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit ? 9d : 7d;
            if (ZoomValue >= 5.9)
            {
                fontSizeFactor *= 2;
            }
            else if (ZoomValue >= 4.7)
            {
                fontSizeFactor *= 1.75;
            }
            else if (ZoomValue >= 3.8)
            {
                fontSizeFactor *= 1.625;
            }
            else if (ZoomValue >= 3)
            {
                fontSizeFactor *= 1.5;
            }
            else if (ZoomValue >= 2.4)
            {
                fontSizeFactor *= 1.375;
            }
            else if (ZoomValue >= 1.9)
            {
                fontSizeFactor *= 1.25;
            }
            FontWeight fontWeight = FontWeights.Normal;
            FontStyle fontStyle = FontStyles.Normal;
            FontStretch fontStretch = FontStretches.Normal;

            // The text starts black; RestyleVisualStateBasedPen recolours it later through
            // SetForegroundBrush.
            return new FormattedText(
                dimensionText,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(new System.Windows.Media.FontFamily("P1Symbols"), fontStyle, fontWeight, fontStretch), fontSizeFactor / ZoomValue,
                Brushes.Black, VisualHelperClass.PixelsPerDip);
        }

        /// <summary>
        /// Outside stitch view nothing is drawn unless zoom is above 1.5. The visual rotation is
        /// pushed first, so geometry, relation lines and text all share it, and the text gets
        /// TextRotateTransform on top. The geometry is filled with the pen's own brush.
        /// </summary>
        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            if (!(SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit || ZoomValue > 1.5))
            {
                return;
            }

            if (VisualRotateTransform != null)
            {
                drawingContext.PushTransform(VisualRotateTransform);
            }

            base.Draw(drawingContext, pen.Brush, pen);
            DrawRelationLines(drawingContext);
            drawingContext.PushTransform(TextRotateTransform);
            drawingContext.DrawText(DimensionText, TextPositionPoint);
        }

        internal override void RestyleVisualStateBasedPen(Pen pen)
        {
            base.RestyleVisualStateBasedPen(pen);
            if (relationPen != null)
            {
                relationPen.Brush = pen.Brush;
            }

            // Null-conditional because DimensionText stays null until something assigns it.
            DimensionText?.SetForegroundBrush(pen.Brush);
        }

        internal virtual void SetIsHorizontal(bool value)
        {
            IsHorizontal = value;
        }

        /// <summary>
        /// CreateDimension runs first because the text size depends on zoom. The base then rebuilds
        /// geometries and redraws.
        /// </summary>
        internal override void ZoomChanged()
        {
            CreateDimension();
            relationPen.Thickness = RelationPenThickness / ZoomValue;
            base.ZoomChanged();
        }

        /// <summary>
        /// Draws only while the visual is hovered, related, selected or a drawing echo. Both
        /// grading points are taken in cm or stitches and passed through InvertY(); when
        /// RotationAngle is nonzero they are also rotated by it. The helper then returns the points
        /// on the dimension line that pair with each grading point, and the relation lines join
        /// each pair.
        /// </summary>
        private void DrawRelationLines(DrawingContext drawingContext)
        {
            if (!(DrawingVisualState.IsMouseOver || DrawingVisualState.IsRelated || DrawingVisualState.IsSelected || DrawingVisualState.IsDrawingEcho))
            {
                return;
            }

            var startGradingPoint = DimensionViewModelBase.StartGradingPoint.AbsolutePositionInCmOrStitches.InvertY();
            var endGradingPoint = DimensionViewModelBase.EndGradingPoint.AbsolutePositionInCmOrStitches.InvertY();

            if (RotationAngle != 0)
            {
                startGradingPoint = startGradingPoint.Rotate(RotationAngle);
                endGradingPoint = endGradingPoint.Rotate(RotationAngle);
            }
            
            DimensionGeometryHelper.CalculateDimensionPointsOfGradingPoints(startGradingPoint, endGradingPoint, IsHorizontal, OffsetToStartPoint,
                out var dimensionPointCloseToStartGradingPoint, out var dimensionPointCloseToEndGradingPoint);

            drawingContext.DrawLine(relationPen, startGradingPoint, dimensionPointCloseToStartGradingPoint);
            // With ShowRelationLineToEndPoint false, only the start relation line is drawn.
            if (ShowRelationLineToEndPoint)
            {
                if (DoFollowTheMouse)
                {
                    Mouse.GetPosition(this.Parent as FrameworkElement);
                    // Uses the view model's mouse position relative to the active shape origin,
                    // passed through InvertY() like the grading points.
                    endGradingPoint = DimensionViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.InvertY();
                }
                if (DrawingVisualState.IsMouseOver)
                {
                    relationPen.Thickness = RelationPenThickness / ZoomValue;
                }
                else
                {
                    relationPen.Thickness = RelationPenThickness / ZoomValue;
                }
                drawingContext.DrawLine(relationPen, endGradingPoint, dimensionPointCloseToEndGradingPoint);
            }
        }
        #endregion
    }
}
