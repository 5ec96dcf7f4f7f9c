/*
 * Holds the two grading points a dimension spans and turns them into a start and end point for
 * drawing. Subclasses supply the orientation and an offset, and the lengths and computed endpoints
 * are stored as settable state. Subclasses must call CalculateDimensionUiPointsOfGradingPoints
 * once their orientation and offset are available.
 */
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Extensions.UI;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public abstract class DimensionViewModelBase : SingleShapePartViewModel
    {
        protected internal DimensionViewModelBase(GksSingleShapeViewModel gksSingleShapeViewModel, IGksGradingPoint startGradingPoint, IGksGradingPoint endGradingPoint)
            : base(gksSingleShapeViewModel)
        {
            StartGradingPoint = startGradingPoint;
            EndGradingPoint = endGradingPoint;
        }

        internal IGksGradingPoint EndGradingPoint { get; }
        internal abstract bool IsHorizontal { get; }
        internal abstract double OffsetToStartPoint { get; set; }
        internal IGksGradingPoint StartGradingPoint { get; }

        internal Point AbsoluteEndDataPointInCm { get; set; }
        internal Point AbsoluteStartDataPointInCm { get; set; }
        internal double DimensionLengthInCm { get; set; }
        internal int DimensionLengthInStitches { get; set; }

        /// <summary>
        /// Example with no rotation, horizontal, offset 2, start (1, 5) and end (7, 3): the offset
        /// point is (0, 2), the start becomes (1, 7), and the end shifts to (7, 5) and then takes
        /// the start's Y, giving (7, 7). The end's own Y is dropped, so the line stays parallel to
        /// the chosen axis.
        /// </summary>
        protected void CalculateDimensionUiPointsOfGradingPoints()
        {
            var angle = GksSingleShapeViewModel.RotationAngle;
            Point rawStartPoint = StartGradingPoint.AbsolutePositionInCmOrStitches;
            Point rawEndPoint = EndGradingPoint.AbsolutePositionInCmOrStitches;

            // The points are rotated by the shape angle, aligned on the axis, then rotated back by
            // -angle, so the line is horizontal or vertical in the shape's rotated frame. Angle 0
            // skips both rotations.
            if (angle != 0)
            {
                rawStartPoint = rawStartPoint.Rotate(angle);
                rawEndPoint = rawEndPoint.Rotate(angle);
            }
            var offsetPoint = CalculateOffsetPoint(OffsetToStartPoint, IsHorizontal);
            AbsoluteStartDataPointInCm = rawStartPoint.Addition(offsetPoint);
            var rawEndShiftedPoint = rawEndPoint.Addition(offsetPoint);
            if (IsHorizontal)
            {
                // Point is a value type, so this changes only the local copy, which is then stored
                // in AbsoluteEndDataPointInCm.
                rawEndShiftedPoint.Y = AbsoluteStartDataPointInCm.Y;
            }
            else
            {
                rawEndShiftedPoint.X = AbsoluteStartDataPointInCm.X;
            }
            AbsoluteEndDataPointInCm = rawEndShiftedPoint;

            if (angle != 0)
            {
                AbsoluteStartDataPointInCm = AbsoluteStartDataPointInCm.Rotate(-angle);
                AbsoluteEndDataPointInCm = AbsoluteEndDataPointInCm.Rotate(-angle);
            }
        }

        private Point CalculateOffsetPoint(double offset, bool isHorizontal)
        {
            // A horizontal dimension is shifted along Y and a vertical one along X, always
            // perpendicular to the line itself.
            return isHorizontal ? new Point(0, offset) : new Point(offset, 0);
        }
    }
}
