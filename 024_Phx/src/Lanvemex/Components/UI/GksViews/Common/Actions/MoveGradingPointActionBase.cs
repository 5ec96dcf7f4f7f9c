/*
 * Base drag action for grading points. Each delta is limited to the point's fixed direction,
 * applied in the point's rotated frame, and the point is moved to the resulting absolute position.
 * An optional mirrored partner is moved the same way, with InvertX applied to the delta.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Extensions.UI;
using Phx.Components.Business.Appearance;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal class MoveGradingPointActionBase<T> : MoveDrawingVisualActionBase<T>
        where T : GradingPointBase
    {
        internal MoveGradingPointActionBase(SingleShapeVisualHostBase singleShapeVisualHostBase, T movingFreeShape)
            : base(singleShapeVisualHostBase, movingFreeShape)
        {
        }

        /// <summary>
        /// Set by subclasses such as MoveFreeShapeMarkAction. While it is null, only DrawingVisual
        /// moves.
        /// </summary>
        public GradingPointBase? MirroredPoint { get; set; }

        public override void MoveCompleted()
        {
        }

        public override void MoveDelta(Point delta)
        {
            delta = this.AdjustDeltaToFixedDirection(delta);

            var angle = this.DrawingVisual.RotationAngle;
            // No running total is kept here: the current position is read on every call and the
            // delta is added to it. For example, position (10,5) plus delta (2,0) at angle 0 gives
            // (12,5).
            var movedPoint = this.DrawingVisual.UiPointInCmOrStitches.Rotate(angle).Addition(delta).Rotate(-angle);
            this.DrawingVisual.MoveAbsoluteTo(movedPoint);

            if (this.MirroredPoint is not null)
            {
                // The partner uses the limited delta after InvertX, and it is rotated by the
                // dragged point's angle rather than its own.
                movedPoint = this.MirroredPoint.UiPointInCmOrStitches.Rotate(angle).Addition(delta.InvertX())
                    .Rotate(-angle);
                this.MirroredPoint.MoveAbsoluteTo(movedPoint);
            }
        }
    }
}
