/*
 * Adds to the move-action base a helper that limits a row/column delta to the moving visual's
 * MovingFixedDirectionType.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals;
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.Interfaces;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.RasterShapeDrawingTools.MoveActions
{
  internal abstract class MoveRasterShapePartActionBase<T> : MoveRasterShapeActionBase where T : IMoveableItem
  {
    internal MoveRasterShapePartActionBase(RasterShapeVisualHost rasterShapeVisualHost, RasterShapeVisualMoveable drawingVisual)
      : base(rasterShapeVisualHost, drawingVisual)
    {
    }

    internal Position<int> AdjustDeltaToFixedDirection(Position<int> delta)
    {
      var moveableItem = this.DrawingVisual;
      if (moveableItem != null)
      {
        // Example with delta (3, 5): Diagonal keeps (3, 5), Row gives (0, 5), Column gives (3, 0)
        // and None gives (0, 0). An unlisted value, or a null visual, returns the delta unchanged.
        switch (moveableItem.MovingFixedDirectionType)
        {
          case FixedDirectionType.Diagonal:
            break;
          case FixedDirectionType.Row:
            delta.X = 0;
            break;
          case FixedDirectionType.Column:
            delta.Y = 0;
            break;
          case FixedDirectionType.None:
            delta = new Position<int>(0, 0);
            break;
        }
      }

      return delta;
    }
  }
}
