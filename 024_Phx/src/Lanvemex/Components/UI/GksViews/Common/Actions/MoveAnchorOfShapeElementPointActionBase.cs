/*
 * Shared logic for dragging a shape element anchor. Each MoveDelta call limits the delta to the
 * anchor's fixed direction and adds it to deltaPosition, a running total that subclasses pass on
 * to the anchor. MoveCompleted does nothing.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Extensions.UI;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal class MoveAnchorOfShapeElementPointActionBase : MoveDrawingVisualActionBase<Anchor>
    {
        /// <summary>
        /// Total offset since this action was created. It starts at (0,0) and is never reset
        /// between calls.
        /// </summary>
        protected Point deltaPosition;

        internal MoveAnchorOfShapeElementPointActionBase(SingleShapeVisualHostBase singleShapeVisualHostBase, Anchor anchor) 
            : base(singleShapeVisualHostBase, anchor)
        {
        }

        public override void MoveDelta(Point delta)
        {
            delta = this.AdjustDeltaToFixedDirection(delta);
            var angle = this.DrawingVisual.RotationAngle;
            // The stored total is rotated into screen orientation, the screen delta is added, and
            // the result is rotated back, so the sum stays in the anchor's own rotated frame.
            this.deltaPosition = this.deltaPosition.Rotate(angle).Addition(delta).Rotate(-angle);
        }

        public override void MoveCompleted()
        {
        }
    }
}
