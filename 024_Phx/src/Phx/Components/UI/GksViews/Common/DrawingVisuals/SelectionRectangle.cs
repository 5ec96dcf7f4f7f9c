/*
 * Draws the rectangle of a drag selection from a fixed start point to an end point that callers
 * update. Setting EndPoint redraws only when the value actually changes. Each draw stores the
 * drawn area in CurrentSelectionArea for callers to read.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.Resources;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal sealed class SelectionRectangle : DrawingVisualBase
    {
        private readonly Point startPoint;
        private Point endPoint;

        internal SelectionRectangle(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            Point startPoint)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, false)
        {
            // The visual offset is reset to (0,0) after the base constructor, so the start and end
            // points are used as given.
            VisualOffsetOfDrawingVisual = new Point();
            this.startPoint = startPoint;
            endPoint = startPoint;

            StandardPenBrush = ColorResource.SelectedAlternative;
            CurrentPen.DashStyle = new DashStyle { Dashes = new DoubleCollection { 2, 2 } };

            // The fill is a clone, so setting opacity 0.2 leaves the shared resource brush
            // untouched.
            StandardFillBrush = ColorResource.SelectedAlternative.Clone();
            StandardFillBrush.Opacity = 0.2;

            InitiateDrawing();
        }

        internal Rect CurrentSelectionArea { get; private set; }

        internal Point EndPoint
        {
            get => endPoint;
            set
            {
                if (!endPoint.Equals(value))
                {
                    endPoint = value;
                    InitiateDrawing();
                }
            }
        }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // Rect(Point, Point) accepts corners in any order: start (5,5) and end (2,8) give X 2,
            // Y 5, width 3, height 3.
            CurrentSelectionArea = new Rect(startPoint, endPoint);
            drawingContext.DrawRectangle(fillBrush, pen, CurrentSelectionArea);
        }

        /// <summary>
        /// Visual states are ignored: the pen always gets the standard brush at 1 screen unit, for
        /// example 0.5 at zoom 2.
        /// </summary>
        internal override void RestyleVisualStateBasedPen(Pen currentPen)
        {
            currentPen.Thickness = 1 / ZoomValue;
            currentPen.Brush = StandardPenBrush;
        }
    }
}
