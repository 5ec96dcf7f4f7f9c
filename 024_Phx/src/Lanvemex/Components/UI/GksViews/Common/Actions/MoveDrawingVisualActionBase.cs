/*
 * Generic base for drag actions on one movable item, held as DrawingVisual.
 * AdjustDeltaToFixedDirection restricts a raw mouse delta according to the item's
 * MovingFixedDirectionType before subclasses apply it.
 */
using Phx.Components.Business;
using Phx.Components.Business.Appearance;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Interfaces;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal abstract class MoveDrawingVisualActionBase<T> : MoveActionBase
        where T : IMoveableItem
    {
        internal MoveDrawingVisualActionBase(SingleShapeVisualHostBase singleShapeVisualHostBase, T drawingVisual)
            : base(singleShapeVisualHostBase)
        {
            this.DrawingVisual = drawingVisual;
        }

        internal T DrawingVisual { get; }

        /// <summary>
        /// Horizontal keeps only X, Vertical keeps only Y, and None yields (0,0), so the item does
        /// not move. Any other value returns the delta unchanged. For example, (4,7) becomes (4,0)
        /// when Horizontal and (0,7) when Vertical.
        /// </summary>
        public Point AdjustDeltaToFixedDirection(Point delta)
        {
            // Because T is constrained to IMoveableItem, this cast yields null only when
            // DrawingVisual itself is null. In that case the delta is returned as given.
            var visual = DrawingVisual as IMoveableItem;
            if (visual != null)
            {
                switch (visual.MovingFixedDirectionType)
                {
                    case FixedDirectionType.Horizontal:
                        delta = new Point(delta.X, 0);
                        break;
                    case FixedDirectionType.Vertical:
                        delta = new Point(0, delta.Y);
                        break;
                    case FixedDirectionType.None:
                        delta = new Point();
                        break;
                }
            }

            return delta;
        }
    }
}
