/*
 * Base for actions that move a raster shape, or one of its parts, on a RasterShapeVisualHost.
 * Subclasses turn each row/column delta into movement in MoveDelta. MoveCompleted is a hook called
 * after the move, and by default it does nothing.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals;
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Extensions.UI;
using System.Windows;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.RasterShapeDrawingTools.MoveActions
{
  internal abstract class MoveRasterShapeActionBase
  {
    internal MoveRasterShapeActionBase(RasterShapeVisualHost rasterShapeVisualHost, RasterShapeVisualMoveable drawingVisual)
    {
      this.RasterShapeVisualHost = rasterShapeVisualHost;
      this.DrawingVisual = drawingVisual;
    }

    public RasterShapeVisualMoveable DrawingVisual { get; }

    internal RasterShapeVisualHost RasterShapeVisualHost { get; }

    public abstract void MoveDelta(Position<int> deltaRowsColumns);
    public virtual void MoveCompleted()
    {
    }
  }
}
