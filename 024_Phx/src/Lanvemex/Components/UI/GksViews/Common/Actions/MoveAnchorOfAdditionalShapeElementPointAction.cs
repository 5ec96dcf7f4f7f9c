/*
 * Moves an anchor of an additional shape element. The shared base first folds each delta into the
 * running offset, then that total offset is passed to the anchor's MoveDeltaTo.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Extensions.UI;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal class MoveAnchorOfAdditionalShapeElementPointAction : MoveAnchorOfShapeElementPointActionBase
    {
        internal MoveAnchorOfAdditionalShapeElementPointAction(SingleShapeVisualHostBase singleShapeVisualHostBase, Anchor anchor) 
            : base(singleShapeVisualHostBase, anchor)
        {
        }

        public override void MoveDelta(Point delta)
        {
            // Must run first so that deltaPosition already includes this delta before it is
            // applied.
            base.MoveDelta(delta);
            this.DrawingVisual.MoveDeltaTo(this.deltaPosition);
        }
    }
}
