/*
 * Drives the drag of one resize handle of a grading points group. When the action is created, it
 * finds the group's rectangle visual, remembers that visual's starting bounding rect and takes the
 * group's other handles out of the visual collection. Each MoveDelta call limits the mouse delta
 * to the handle's axis, adds it to a running offset, moves the handle and rebuilds the group
 * rectangle from the remembered rect plus that offset. MoveCompleted passes the final offset to
 * the grading business inside a transaction.
 */
using System;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    /// <summary>
    /// Bewegt einen <see cref="GradingPointsGroupGrasper"/> wenn der Anwender den <see cref="GradingPointsGroupGrasper"/> mit der Maus anfasst.
    /// </summary>
    internal class MoveGradingPointsGroupGrasperAction : MoveDrawingVisualActionBase<GradingPointsGroupGrasper>
    {
        /// <summary>
        /// Starts at (0,0) and sums every adjusted delta, so it holds the total displacement since
        /// this action was created, kept in the visual's unrotated frame.
        /// </summary>
        private Point newAbsolutePosition;

        internal MoveGradingPointsGroupGrasperAction(DrawingVisualHosts.SingleShapeVisualHostBase gksSingleShapeVisualHost, GradingPointsGroupGrasper gradingPointsGroupGrasper)
            : base(gksSingleShapeVisualHost, gradingPointsGroupGrasper)
        {
            //Suche das dazugehörige DrawingVisual vom GradingPointsGroup und speichere die 2 nötigen Punkte des umliegenden Rechtecks
            this.CorrespondingGradingPointsGroupRectVisual = this.SingleShapeVisualHostBase.VisualCollection.OfType<GradingPointsGroup>().FirstOrDefault(d => d.GradingPointsGroupViewModel.Equals(gradingPointsGroupGrasper.GradingPointsGroupViewModel));
            if (this.CorrespondingGradingPointsGroupRectVisual != null)
            {
                // This rect is captured once, and every later recomputation starts from it, so the
                // offset is never applied on top of an earlier result.
                this.OriginGroupBoundingRect = this.CorrespondingGradingPointsGroupRectVisual.boundingRect;
            }

            //Entferne alle weiteren Rects vom gleichen GPG
            var gradingPointsGroupGraspersToRemove = this.SingleShapeVisualHostBase.VisualCollection.OfType<GradingPointsGroupGrasper>().Where(d => d.GradingPointsGroupViewModel.Equals(gradingPointsGroupGrasper.GradingPointsGroupViewModel) && d != gradingPointsGroupGrasper).ToList();
            // The matches were turned into a list first, so the collection is not changed while
            // the query is still reading it. The reference check leaves the dragged handle itself
            // in place.
            this.SingleShapeVisualHostBase.VisualCollection.RemoveRange(gradingPointsGroupGraspersToRemove);
        }

        internal GradingPointsGroup CorrespondingGradingPointsGroupRectVisual { get; set; }

        internal Rect OriginGroupBoundingRect { get; set; }

        public override void MoveCompleted()
        {
            // Nothing is written back when the handle carries no group view model.
            if (this.DrawingVisual.GradingPointsGroupViewModel != null)
            {
                using TransactionUnit transactionUnit = new(TransactionId.EditGradingPointsGroup_Move, true);
                // The using declaration keeps the transaction open until the method returns, so
                // the scaling runs inside it. The call receives which handle was dragged and the
                // total offset, with the Y value passed through InvertY.
                this.DrawingVisual.GradingPointsGroupViewModel.ShapingGrading!.GradingPointGroupingBusiness.ScaleGradingPointGroup(
                   this.DrawingVisual.GradingPointsGroupViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel,
                   this.DrawingVisual.GradingPointsGroupViewModel.TableItemGradingPointGroupingViewModel,
                   this.DrawingVisual.GradingPointGroupingGrasperPositions,
                   this.newAbsolutePosition.X, this.newAbsolutePosition.InvertY().Y);
            }
        }

        public override void MoveDelta(Point delta)
        {
            // The axis limit is applied to the raw mouse delta, before any rotation.
            delta = this.AdjustDeltaToGrasperDirection(delta);

            int rotationAngle = this.DrawingVisual.RotationAngle;
            // The offset is rotated by the visual's angle, the delta is added in that frame, and
            // the result is rotated back. At angle 0, an offset of (4,0) plus a delta of (1,2)
            // gives (5,2).
            this.newAbsolutePosition = this.newAbsolutePosition.Rotate(rotationAngle).Addition(delta).Rotate(-rotationAngle);
            this.DrawingVisual.MoveAbsoluteTo(this.newAbsolutePosition);

            // The rect is computed before InitiateDrawing, so the group rectangle is redrawn with
            // bounds that match the moved handle.
            this.CalculateCorrespondingGroupingBoundingRectSizeAndPosition();
            this.CorrespondingGradingPointsGroupRectVisual!.InitiateDrawing();
        }

        private Point AdjustDeltaToGrasperDirection(Point delta)
        {
            // Edge-middle handles move along one axis only. TopMiddle with a delta of (5,3) yields
            // (0,3), and MiddleRight with the same delta yields (5,0). Corner handles and any
            // other value keep the full delta.
            switch (this.DrawingVisual.GradingPointGroupingGrasperPositions)
            {
                case Components.Business.GradingPointGroupingGrasperPositions.TopMiddle:
                    return new Point(0, delta.Y);
                case Components.Business.GradingPointGroupingGrasperPositions.MiddleRight:
                    return new Point(delta.X, 0);
                case Components.Business.GradingPointGroupingGrasperPositions.MiddleLeft:
                    return new Point(delta.X, 0);
                case Components.Business.GradingPointGroupingGrasperPositions.BottomMiddle:
                    return new Point(0, delta.Y);
                default:
                    return delta;
            }
        }

        private void CalculateCorrespondingGroupingBoundingRectSizeAndPosition()
        {
            // Each case keeps one corner of the original rect fixed and shifts the opposite corner
            // by the total offset. Rect(Point, Point) spans both points, so dragging past the
            // fixed corner gives a normalized rect instead of a negative size. For TopLeft with an
            // original rect of (0,0,10,10) and an offset of (-2,3), the fixed corner is (10,0) and
            // the moved corner is (-2,13), giving x -2, y 0, width 12 and height 13. Any unlisted
            // position leaves the rect unchanged.
            switch (this.DrawingVisual.GradingPointGroupingGrasperPositions)
            {
                case Components.Business.GradingPointGroupingGrasperPositions.TopLeft:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.TopRight, this.OriginGroupBoundingRect.BottomLeft.Addition(this.newAbsolutePosition));
                    break;
                case Components.Business.GradingPointGroupingGrasperPositions.TopMiddle:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.TopLeft, this.OriginGroupBoundingRect.BottomRight.Addition(this.newAbsolutePosition));
                    break;
                case Components.Business.GradingPointGroupingGrasperPositions.TopRight:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.TopLeft, this.OriginGroupBoundingRect.BottomRight.Addition(this.newAbsolutePosition));
                    break;
                case Components.Business.GradingPointGroupingGrasperPositions.MiddleLeft:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.BottomRight, this.OriginGroupBoundingRect.TopLeft.Addition(this.newAbsolutePosition));
                    break;
                case Components.Business.GradingPointGroupingGrasperPositions.BottomLeft:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.BottomRight, this.OriginGroupBoundingRect.TopLeft.Addition(this.newAbsolutePosition));
                    break;
                case Components.Business.GradingPointGroupingGrasperPositions.MiddleRight:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.BottomLeft, this.OriginGroupBoundingRect.TopRight.Addition(this.newAbsolutePosition));
                    break;
                case Components.Business.GradingPointGroupingGrasperPositions.BottomMiddle:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.BottomLeft, this.OriginGroupBoundingRect.TopRight.Addition(this.newAbsolutePosition));
                    break;
                case Components.Business.GradingPointGroupingGrasperPositions.BottomRight:
                    this.CorrespondingGradingPointsGroupRectVisual!.boundingRect = new Rect(this.OriginGroupBoundingRect.BottomLeft, this.OriginGroupBoundingRect.TopRight.Addition(this.newAbsolutePosition));
                    break;
            }
        }
    }
}
