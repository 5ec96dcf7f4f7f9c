/*
 * Maps a tile item onto the virtual raster. StartPosition comes from the tile's start column on
 * the first of its rows that appears in rowData and resolves to a virtual position. EndPosition
 * pairs the X resolved from the end id with the start Y plus the number of the tile's rows found
 * in rowData, minus one.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models
{
    public class KeTileItemModel
    {
        public KeTileItemModel(
           IKeTileItem keTileItem, IRasterImage rasterImage, IReadOnlyCollection<IRowData> rowData)
        {
            KeTileItem = keTileItem;

            // With no state there is nothing to map, so both positions stay null.
            if (rasterImage.State == null)
                return;

            var columnIds = rasterImage.State.Columns.Select(d => d.ColumnId).ToArray();
            var rowIds = rowData.Select(d => d.RowId).ToArray();

            var startPositionRowIndex = 0;
            // Example: tile rows r1, r2, r3 with only r1 and r3 in rowData give a count of 2;
            // StartPosition comes from r1, so the end Y is the start Y plus 1.
            for (var idx = 0; idx < keTileItem.KeTileRowInfos.Count; idx++)
            {
                var keTileRowInfo = keTileItem.KeTileRowInfos[idx];

                if (rowIds.Contains(keTileRowInfo.RowId))
                {
                    startPositionRowIndex++;
                    if (idx == 0)
                    {
                        var vPos =
                            rasterImage.GetVirtualPositionByUniqueStatePosition(
                                new Position<uint>(
                                    keTileItem.StartPositionId.X, keTileRowInfo.RowId));

                        if (vPos.HasValue)
                            StartPosition = vPos.Value;
                    }
                    else if (!StartPosition.HasValue)
                    {
                        var vPos =
                            rasterImage.GetVirtualPositionByUniqueStatePosition(
                                new Position<uint>(
                                    keTileItem.StartPositionId.X, keTileRowInfo.RowId));

                        if (vPos.HasValue)
                            StartPosition = vPos.Value;
                    }
                }
            }

            if (StartPosition != null)
            {
                var vPos =
                    rasterImage.GetVirtualPositionByUniqueStatePosition(
                        new Position<uint>(
                            keTileItem.EndPositionId.X, keTileItem.EndPositionId.Y));

                // Only the X of the end lookup is used; its Y is replaced by the counted row
                // offset.
                if (vPos.HasValue)
                    EndPosition = new(
                      vPos.Value.X, StartPosition.Value.Y + startPositionRowIndex - 1);
            }
        }

        public Position<int>? EndPosition { get; set; }
        public Position<int>? StartPosition { get; set; }
        public IKeTileItem KeTileItem { get; set; }
    }
}
