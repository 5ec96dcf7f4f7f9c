/*
 * Drags a group of grading points. Construction removes the group's grasper visuals from the host.
 * Each delta adds to a running offset that moves the group visual. Completion commits that offset
 * through the grouping business logic inside a transaction unit.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal class MoveGradingPointsGroupsAction : MoveDrawingVisualActionBase<GradingPointsGroup>
    {
        /// <summary>
        /// Offset accumulated since the drag began, starting at (0,0). MoveCompleted commits this
        /// value.
        /// </summary>
        private Point newAbsolutePosition;

        internal MoveGradingPointsGroupsAction(SingleShapeVisualHostBase singleShapeVisualHostBase,
            GradingPointsGroup gradingPointsGroup) : base(singleShapeVisualHostBase, gradingPointsGroup)
        {
            this.newAbsolutePosition = new Point();
            // Graspers are matched by Equals on the group view model and then removed from the
            // host's visual collection.
            List<GradingPointsGroupGrasper> graspers =
                SingleShapeVisualHostBase.VisualCollection
                    .OfType<GradingPointsGroupGrasper>()
                    .Where(d => d.GradingPointsGroupViewModel.Equals(gradingPointsGroup.GradingPointsGroupViewModel))
                    .ToList();
            this.SingleShapeVisualHostBase.VisualCollection.RemoveRange(graspers);
        }

        public override void MoveCompleted()
        {
            // With no view model, the drag changes only the visual and nothing is committed.
            if (this.DrawingVisual.GradingPointsGroupViewModel is not null)
            {
#pragma warning disable VSTHRD111
                // The using declaration disposes the transaction unit at the end of this block,
                // after the move call has run.
                using var transactionUnit =
                    new Data.TransactionUnit(
                        Data.TransactionId.EditGradingPointsGroup_Move,
                        true);

                // The accumulated offset is passed with InvertY applied, together with the
                // grouping row and the single shape data view model.
                this.DrawingVisual.GradingPointsGroupViewModel.ShapingGrading.GradingPointGroupingBusiness
                    .MoveGradingPointGrouping(
                        this.DrawingVisual.GradingPointsGroupViewModel.TableItemGradingPointGroupingViewModel,
                        this.DrawingVisual.GradingPointsGroupViewModel.GksSingleShapeViewModel
                            .SingleShapeDataViewModel,
                        this.newAbsolutePosition.InvertY());
#pragma warning restore VSTHRD111
            }
        }

        public override void MoveDelta(Point delta)
        {
            delta = this.AdjustDeltaToFixedDirection(delta);

            var angle = this.DrawingVisual.RotationAngle;
            // Uses the same rotate, add and rotate-back accumulation as the anchor actions, so the
            // total stays in the group's frame.
            this.newAbsolutePosition = this.newAbsolutePosition.Rotate(angle).Addition(delta).Rotate(-angle);

            // Moves the visual to the whole accumulated offset, not just the latest delta.
            this.DrawingVisual.MoveAbsoluteTo(this.newAbsolutePosition);
        }
    }
}
