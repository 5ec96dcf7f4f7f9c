/*
 * Move action for free shape marks that takes all its drag behaviour from
 * MoveSingleShapePointVisualAction and adds only a typed view of the visual.
 */
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions
{
    class MoveFreeShapeMarkAction : MoveSingleShapePointVisualAction<FreeShapeMarkVisual>
    {
        internal MoveFreeShapeMarkAction(SingleShapeVisualHost singleShapeVisualHostBase,
            FreeShapeMarkVisual movingFreeShapeMarkVisual)
            : base(singleShapeVisualHostBase, movingFreeShapeMarkVisual)
        {
        }

        /// <summary>
        /// The cast holds for instances built here, since the constructor accepts only a
        /// FreeShapeMarkVisual.
        /// </summary>
        public FreeShapeMarkVisual FreeShapeMarkVisual => (FreeShapeMarkVisual)this.DrawingVisual;
    }
}
