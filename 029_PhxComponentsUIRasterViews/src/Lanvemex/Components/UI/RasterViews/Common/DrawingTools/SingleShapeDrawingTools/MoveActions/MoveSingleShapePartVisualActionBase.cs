/*
 * Adds to MoveActionBase a filter that limits a drag delta to the axes the dragged visual allows.
 * The generic parameter only constrains subclasses, since the check is made at run time on
 * DrawingVisual.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions
{
    abstract class MoveSingleShapePartVisualActionBase<T> : MoveActionBase where T : IMoveableItem
    {
        internal MoveSingleShapePartVisualActionBase(SingleShapeVisualHost singleShapeVisualHostBase,
            SingleShapePartVisualMoveable drawingVisual) : base(singleShapeVisualHostBase, drawingVisual)
        {
        }

        internal Position<int> AdjustDeltaToFixedDirection(Position<int> delta)
        {
            // A visual that is not an IMoveableItem, or an unlisted direction value, leaves the
            // delta unchanged. FixedHorizontalOnly turns 3 columns and 2 rows into 3 and 0.
            if (DrawingVisual is IMoveableItem item)
            {
                switch (item.MovingFixedDirectionType)
                {
                    case FixedDirectionType.FixedHorizontalVertical:
                        break;
                    case FixedDirectionType.FixedHorizontalOnly:
                        delta.Y = 0;
                        break;
                    case FixedDirectionType.FixedVerticalOnly:
                        delta.X = 0;
                        break;
                    case FixedDirectionType.FixedNone:
                        // FixedNone replaces the delta with a newly constructed Position<int>.
                        delta = new Position<int>();
                        break;
                }

            }
            return delta;
        }
    }
}
