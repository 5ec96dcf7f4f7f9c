/*
 * Gives a repeat segment its virtual row range. The first constructor only wraps the segment,
 * while the second derives the range from the segment's visible rows and leaves both bounds null
 * if that fails.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models
{
    public class RepeatSegmentItemModel
    {
        public RepeatSegmentItemModel(IRepeatSegment repeatSegment)
        {
            RepeatSegment = repeatSegment;
        }

        public RepeatSegmentItemModel(
            IRepeatSegment repeatSegment, IRasterImage rasterImage, IReadOnlyCollection<IRowData> visibleRowsOfRegion)
        {
            RepeatSegment = repeatSegment;

            // An empty row list or missing state leaves both bounds null.
            if (rasterImage.State == null || !visibleRowsOfRegion.Any())
                return;

            // The first state column only serves to form a resolvable position; only the Y is
            // kept.
            var firstPos = rasterImage.GetVirtualPositionByUniqueStatePosition(
                new Position<uint>(
                    rasterImage.State.Columns.First().ColumnId, visibleRowsOfRegion.First().RowId));

            if (firstPos != null)
                this.FirstVirtualRowOfSegment = firstPos.Value.Y;

            // Visible rows are treated as consecutive: a first row of 10 with 4 rows gives a last
            // row of 13.
            if (this.FirstVirtualRowOfSegment != null)
                this.LastVirtualRowOfSegment =
                     this.FirstVirtualRowOfSegment + visibleRowsOfRegion.Count - 1;
        }

        public int? LastVirtualRowOfSegment { get; set; }
        public int? FirstVirtualRowOfSegment { get; set; }
        public IRepeatSegment RepeatSegment { get; set; }
    }
}
