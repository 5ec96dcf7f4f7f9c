/*
 * Moves a raster shape contour visual by row/column deltas. Each delta is first limited to the
 * visual's fixed direction. It is then turned into a point, passed through InvertY, scaled by the
 * host's needle-area cell size, and handed to MoveDeltaTo.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals;
using Phx.Components.Data;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.RasterShapeDrawingTools.MoveActions
{
  internal class MoveRasterShapeContourAction : MoveRasterShapePartActionBase<RasterShapeContourVisual>
  {
    internal MoveRasterShapeContourAction(RasterShapeVisualHost rasterShapeVisualHost, RasterShapeContourVisual movingRasterShapeContourVisual)
      : base(rasterShapeVisualHost, movingRasterShapeContourVisual)
    {
    }

    public RasterShapeContourVisual RasterShapeContourVisual => (RasterShapeContourVisual)this.DrawingVisual;

    public override void MoveCompleted()
    {
      _ = this.RasterShapeContourVisual.RasterShapeContourModel.RasterShapeViewModel.KwFormPiecePatternHanding;
      base.MoveCompleted();
    }

    public override void MoveDelta(Position<int> deltaRowsColumns)
    {
      // For a Row-fixed visual, a delta of (3, 2) becomes (0, 2) before it is scaled.
      deltaRowsColumns = this.AdjustDeltaToFixedDirection(deltaRowsColumns);
      var ndAreaCellSize = this.RasterShapeContourVisual.VisualHostBase.NdAreaCellSize;
      var deltaPoint = deltaRowsColumns.ToPoint().InvertY().Multiply(ndAreaCellSize);
      this.RasterShapeContourVisual.MoveDeltaTo(deltaPoint);
    }
  }
}
