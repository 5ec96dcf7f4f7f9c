/*
 * Moves an anchor of a base shape element. The shared base folds each delta into the running
 * offset, and the total is then passed to MoveGradingPointBaseShapeElementDeltaTo.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal class MoveAnchorOfBaseShapeElementPointAction : MoveAnchorOfShapeElementPointActionBase
    {
        internal MoveAnchorOfBaseShapeElementPointAction(SingleShapeVisualHostBase singleShapeVisualHostBase, Anchor anchor) 
            : base(singleShapeVisualHostBase, anchor)
        {
        }

        public override void MoveDelta(Point delta)
        {
            // Must run first so that deltaPosition already includes this delta before it is
            // applied.
            base.MoveDelta(delta);
            this.DrawingVisual.MoveGradingPointBaseShapeElementDeltaTo(this.deltaPosition);
        }
    }
}
