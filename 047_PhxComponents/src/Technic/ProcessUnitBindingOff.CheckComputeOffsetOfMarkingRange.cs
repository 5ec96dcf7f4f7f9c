/*
 * Finds the current tile's search row ranges that carry marking symbols and records each with the
 * symbol at its start. When all four groups of marked rows are present, it derives horizontal and
 * vertical offsets between them and the minimum tile width that holds them. Results are left in
 * the fields searchRowRanges, offsetsOfMarkNeedleRanges, yoffsetsOfMarkNeedleRanges,
 * isMarkRangesFound and actKeTileMinWidth, so callers read those after the call. False is returned
 * only when searchRowRanges is empty, and isMarkRangesFound tells whether the offsets were
 * computed.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

public partial class ProcessUnitBindingOff
{
    private bool ComputeOffsetOfMarkRanges()
    {
        // Only the first row with the TileMarkingRanges symbol is used, and its RowIndex selects
        // the state-data row whose symbol ids are read below.
        var firstTileSymbolMarkingRangesRow = actKeTile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.TileMarkingRanges);

        if (firstTileSymbolMarkingRangesRow is not null)
        {
            var index = firstTileSymbolMarkingRangesRow.RowIndex;
            // sym is indexed by each range's Span.Start, so every start must be a valid position
            // in this row.
            var sym = keRegionizedBindingOff.StateData.GetRowByIndex(index).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

            // Range mark detection
            foreach (var searchRowRange in actKeTile.SearchRowRanges
                .Where(entry => entry.Color.Key != 0 || sym[entry.Span.Start] == SymbolId.WhiteRangeMarkTop ))
            {
                // A range is kept when its color key is nonzero or when the symbol at its start is
                // WhiteRangeMarkTop. That start symbol is stored beside the span.
                var searchRowRangeSymbol = new SearchRowRangeSymbol
                {
                    span = searchRowRange.Span,
                    symbol = sym[searchRowRange.Span.Start],
                };

                // searchRowRanges is a field that is not cleared here, so ranges from earlier
                // calls stay in it and count in the emptiness check below.
                searchRowRanges.Add(searchRowRangeSymbol);
            }
        }

        // With no recorded range there is nothing to measure against, so no offsets are touched.
        if (!searchRowRanges.Any())
        {
            return false;
        }

        // Keeps only rows that have at least one mark range. The four group lists below are all
        // filtered from this list.
        var actKeTileCopy = actKeTile.RowList.Where(entry => entry.RangeMarkRanges is not null && entry.RangeMarkRanges.Any()).ToList();
        var topMarkStarts = actKeTileCopy.Where(entry => entry.RangeMarkRanges is not null && entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.RangeLeft */)).ToList();
        var topMarkEnds = actKeTileCopy.Where(entry => entry.RangeMarkRanges is not null && entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.RangeRight */)).ToList();
        var bottomMarkStarts = actKeTileCopy.Where(entry => entry.RangeMarkRanges is not null && entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.MarkRangeLeftBottom */)).ToList();
        var bottomMarkEnds = actKeTileCopy.Where(entry => entry.RangeMarkRanges is not null && entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.MarkRangeRightBottom */)).ToList();
        isMarkRangesFound = true;

        // All four groups are needed for the three offset pairs below. With one missing, no
        // offsets are added and actKeTileMinWidth keeps its earlier value.
        if (!topMarkStarts.Any() || !topMarkEnds.Any() || !bottomMarkStarts.Any() || !bottomMarkEnds.Any())
        {
            isMarkRangesFound = false;
            return true; // We still need to move until the begin of tiles
        }

        // Reset first, so a direction that matches neither branch leaves the width at 0.
        actKeTileMinWidth = 0;

        // The second branch tests the tile's own direction attributes rather than the direction
        // field. It measures from ToNeedle maxima where this branch mostly uses FromNeedle minima.
        if (direction == ConveyorCarriageEntity.Direction.Forwards)
        {
            // Min over nullable values yields null when no row supplies a value, and ?? 0 then
            // turns that into needle 0.
            int firstNeedle = topMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeRight */)?.FromNeedle).Min() ?? 0;
            int lastNeedle = topMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeLeft */)?.FromNeedle).Min() ?? 0;
            // The width counts needles inclusively, for example FromNeedle 10 to ToNeedle 14 gives
            // 14 - 10 + 1 = 5.
            int bottomMarkWidth = (topMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeLeft */)?.ToNeedle).Max() ?? 0) - lastNeedle + 1;
            // Each branch adds three x offsets and three y offsets in the same order, so entries
            // at equal positions in the two lists form pairs. For example, firstNeedle 20 and
            // lastNeedle 12 give 8.
            offsetsOfMarkNeedleRanges.Add(firstNeedle - lastNeedle);
            int firstOffset = firstNeedle - lastNeedle;
            int topRow = topMarkEnds?.FirstOrDefault()?.RowIndex ?? 0;
            int bottomRow = topMarkStarts?.LastOrDefault()?.RowIndex ?? 0;
            // The y offset counts the rows strictly between the two groups, for example topRow 30
            // and bottomRow 25 give 30 - 1 - 25 = 4, which are rows 26 to 29.
            yoffsetsOfMarkNeedleRanges.Add(topRow - 1 - bottomRow);
            int topFirstNeedle = bottomMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeLeftBottom */)?.FromNeedle).Min() ?? 0;
            int topLastNeedle = topMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeRight */)?.FromNeedle).Min() ?? 0;
            offsetsOfMarkNeedleRanges.Add(topFirstNeedle - topLastNeedle);
            int topRowOffset = bottomMarkStarts?.FirstOrDefault()?.RowIndex ?? 0;
            int bottomRowOffset = topMarkEnds?.LastOrDefault()?.RowIndex ?? 0;
            yoffsetsOfMarkNeedleRanges.Add(topRowOffset - 1 - bottomRowOffset);
            int endLastNeedle = bottomMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeRightBottom */)?.ToNeedle).Max() ?? 0;
            int endFirstNeedle = bottomMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeRightBottom */)?.FromNeedle).Min() ?? 0;
            int startFirstNeedle = bottomMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeLeftBottom */)?.FromNeedle).Min() ?? 0;
            int topMarkWidth = endLastNeedle - endFirstNeedle + 1;
            offsetsOfMarkNeedleRanges.Add(endFirstNeedle - startFirstNeedle);
            int endRow = bottomMarkEnds?.FirstOrDefault()?.RowIndex ?? 0;
            int startRow = bottomMarkStarts?.LastOrDefault()?.RowIndex ?? 0;
            yoffsetsOfMarkNeedleRanges.Add(endRow - 1 - startRow);
            // The tile must fit both the first group and the last group shifted by the first
            // offset. For example, widths 5 and 6 with firstOffset -8 give max(5, 8 + 6) = 14.
            actKeTileMinWidth = Math.Max(bottomMarkWidth, Math.Abs(firstOffset) + topMarkWidth);

        }
        else if (actKeTile.AttribValues.Directions.Contains(CarriageDirection.LeftToRight))
        {
            // Offsets here are taken between right edges, which are the highest ToNeedle values,
            // instead of left edges.
            int firstNeedle = topMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeRight */)?.ToNeedle).Max() ?? 0;
            int startNeedle = topMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeLeft */)?.FromNeedle).Min() ?? 0;
            int lastNeedle = topMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeLeft */)?.ToNeedle).Max() ?? 0;
            int bottomMarkWidth = lastNeedle - startNeedle + 1;
            offsetsOfMarkNeedleRanges.Add(firstNeedle - lastNeedle);
            int firstOffset = firstNeedle - lastNeedle;
            int topRow = topMarkEnds?.FirstOrDefault()?.RowIndex ?? 0;
            int bottomRow = topMarkStarts?.LastOrDefault()?.RowIndex ?? 0;
            yoffsetsOfMarkNeedleRanges.Add(topRow - 1 - bottomRow);
            int topFirstNeedle = bottomMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeLeftBottom */)?.ToNeedle).Max() ?? 0;
            int topLastNeedle = topMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.RangeRight */)?.ToNeedle).Max() ?? 0;
            offsetsOfMarkNeedleRanges.Add(topFirstNeedle - topLastNeedle);
            int topRowOffset = bottomMarkStarts?.FirstOrDefault()?.RowIndex ?? 0;
            int bottomRowOffset = topMarkEnds?.LastOrDefault()?.RowIndex ?? 0;
            yoffsetsOfMarkNeedleRanges.Add(topRowOffset - 1 - bottomRowOffset);
            int endFirstNeedle = bottomMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeRightBottom */)?.FromNeedle).Min() ?? 0;
            int endLastNeedle = bottomMarkEnds.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeRightBottom */)?.ToNeedle).Max() ?? 0;
            int startLastNeedle = bottomMarkStarts.Select(s => s?.RangeMarkRanges?.FirstOrDefault(i => false /* other version: i.RangeMark == NeedleRangeMark.MarkRangeLeftBottom */)?.ToNeedle).Max() ?? 0;
            int topMarkWidth = endLastNeedle - endFirstNeedle + 1;
            // The third x offset also compares right edges, endLastNeedle against startLastNeedle.
            offsetsOfMarkNeedleRanges.Add(endLastNeedle - startLastNeedle);
            int endRow = bottomMarkEnds?.FirstOrDefault()?.RowIndex ?? 0;
            int startRow = bottomMarkStarts?.LastOrDefault()?.RowIndex ?? 0;
            yoffsetsOfMarkNeedleRanges.Add(endRow - 1 - startRow);
            // Same width rule as the forwards branch, with both widths counted inclusively.
            actKeTileMinWidth = Math.Max(bottomMarkWidth, Math.Abs(firstOffset) + topMarkWidth);
        }

        // True is returned whether or not a branch ran, so the caller cannot tell from the return
        // value alone whether the offset lists grew.
        return true;
    }
}
