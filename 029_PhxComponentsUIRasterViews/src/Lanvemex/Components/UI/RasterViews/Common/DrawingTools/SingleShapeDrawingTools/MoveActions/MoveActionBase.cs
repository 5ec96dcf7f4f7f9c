/*
 * Base for drag actions on one single-shape visual. It keeps the host and the dragged visual, and
 * leaves MoveDelta, which takes a row and column delta, to subclasses. MoveCompleted has an empty
 * body, so overriding classes can call it at no cost.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions
{
    abstract class MoveActionBase
    {
        internal MoveActionBase(SingleShapeVisualHost singleShapeVisualHost,
            SingleShapePartVisualMoveable drawingVisual)
        {
            this.SingleShapeVisualHost = singleShapeVisualHost;
            this.DrawingVisual = drawingVisual;
        }

        internal SingleShapeVisualHost SingleShapeVisualHost { get; }

        public SingleShapePartVisualMoveable DrawingVisual { get; }

        public abstract void MoveDelta(Position<int> deltaRowsColumns);

        public virtual void MoveCompleted()
        {
        }
    }
}
