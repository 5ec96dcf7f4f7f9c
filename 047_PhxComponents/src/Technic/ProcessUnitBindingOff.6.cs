/*
 * Works out how a bind-off tile fits into the current needle range of a row, and records where its
 * marked sub-ranges go. After refreshing the row's inside spans and shape ranges and extending the
 * range, the method takes one of two paths. If no mark ranges are flagged, it keeps the plain
 * range width and succeeds. Otherwise it checks the width against the tile minimum and the step
 * spacing; on failure it posts a message and returns false. On success it appends mark positions
 * to markRanges, walking left-to-right or right-to-left, and totals the matching racking values
 * into startRackingInfo.
 */
namespace Phx.Components.Technic;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reactive.Linq;
using System.Data;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic.Messages;


using ShapeRangeList = System.Collections.Generic.IEnumerable<ShapeRangeInfo>;
using ShapeRangeResult = (System.Collections.Generic.IEnumerable<ShapeRangeInfo> Outside, System.Collections.Generic.IEnumerable<ShapeRangeInfo> Inside);
using System.Text.Json;

using Data;

/// <summary>
/// Process Unit BindingOff.
/// Implementation of Binding-off
/// </summary>
public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
{
    /// <summary>
    /// compute complete width of inserted ke-tile
    /// </summary>
    /// <returns>returns whether bindingoff can be generated or not</returns>
    private bool ComputeInsertWidth()
    {
        // This row reference is kept for the whole method; its RowIndex is what
        // startRackingInfo.rowIndex receives at the end.
        IRowData rowData = this.actRangeInfo.Row;

        // Spans and shape ranges are written to fields before ExtendBindingOffRange runs, and
        // isMarkRangesFound is read only after that call.
        this.actInsideSpans = rowData.GetInsideShapeSpans();
        this.shapeRangeListState = sharedMethods.GetShapeRangesInsideOutside(rowData);

        // compute row-range of bindingoff
        ExtendBindingOffRange();

        // This direction only survives on the path without mark ranges; the marked path overwrites
        // it from the sign of the step offset.
        this.isMarkRangesLeftToRight = this.direction == CarriageDirection.LeftToRight;

        // -1 stays as the result when the too-small check fails, since both successful paths
        // assign a real length.
        lengthMarkRangeStart = -1;

        if (!isMarkRangesFound)
        {
            // not mark-ranges found, just take range width
            lengthMarkRangeStart = this.actRangeInfo.ToNeedle - this.actRangeInfo.FromNeedle + 1;
            return true;
        }
        else
        {
            int originalWidth = this.actRangeInfo.ToNeedle - this.actRangeInfo.FromNeedle + 1;
            // The offsets list must hold at least two entries, or ElementAt(1) throws: first is
            // the gap from the left mark to the next mark, second the signed step between body
            // marks, last the final extension to the right mark.
            int middleSpace = (this.offsetsOfMarkNeedleRanges.First());
            int leftToRightOffset = this.offsetsOfMarkNeedleRanges.ElementAt(1);
            int lastLeftRightRunExtension = this.offsetsOfMarkNeedleRanges.Last();
            // A positive step means marks are laid out left-to-right; zero or negative selects the
            // right-to-left branch.
            this.isMarkRangesLeftToRight = this.offsetsOfMarkNeedleRanges.ElementAt(1) > 0;

            // A range narrower than the tile minimum is rejected before any mark is added, so
            // markRanges is left unchanged.
            if (originalWidth < this.actKeTileMinWidth)
            {
                IRowData row = this.actRangeInfo.Row;
                // The message is anchored on the needle at the shape border: FromNeedle when the
                // left side touches it, otherwise ToNeedle.
                var startNeedle = this.actRangeInfo.IsLeftSideAtShapeBorder ? this.actRangeInfo.FromNeedle : this.actRangeInfo.ToNeedle;

                // Needle index and row index are turned into position ids, and then into a
                // search-point string that the message carries.
                Position<uint> pos = State.GetPositionIdsAtIndex(startNeedle, row.RowIndex);
                var infoPoints = new List<string>(1) { this.searchSyntaxGenerator.SearchPointById(pos.X, pos.Y) };

                AddMessageBindingOff(new BIO_RangeToSmallMessage(State, infoPoints, pos));

                return false;
            }

            // count body-needle-range
            List<KeTile.RowData> rightFreeElections = actKeTile.RowList.Where(entry => entry.RangeMarkRanges != null &&
                entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.RightFreeElectionRange */)).ToList();
            // Inclusive width of the first matching range on the first selected row.
            int lengthRightFreeElection = rightFreeElections.First().RangeMarkRanges.First(r => false /* other version: r.RangeMark == NeedleRangeMark.RightFreeElectionRange */).ToNeedle -
                rightFreeElections.First().RangeMarkRanges.First(r => false /* other version: r.RangeMark == NeedleRangeMark.RightFreeElectionRange */).FromNeedle + 1;

            List<KeTile.RowData> leftFreeElections = actKeTile.RowList.Where(entry => entry.RangeMarkRanges != null &&
                entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.LeftFreeElectionRange */)).ToList();

            List<KeTile.RowData> middlePointAppendMarkRanges = actKeTile.RowList.Where(entry => entry.RangeMarkRanges != null &&
                entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.AppendMarkForMiddlePointRange */)).ToList();

            List<KeTile.RowData> bodyMarkRanges = actKeTile.RowList.Where(entry => entry.RangeMarkRanges != null &&
                entry.RangeMarkRanges.Any(r => false /* other version: r.RangeMark == NeedleRangeMark.BodyMarkForMiddlePointRange */)).ToList();

            // True when any selected row in any of the four lists carries the BindOff symbol.
            isRefRowOfBindOffWithRangeMarks = leftFreeElections.Any(rowData => rowData.SymbolId == SymbolId.BindOff) ||
                middlePointAppendMarkRanges.Any(rowData => rowData.SymbolId == SymbolId.BindOff) ||
                bodyMarkRanges.Any(rowData => rowData.SymbolId == SymbolId.BindOff) ||
                rightFreeElections.Any(rowData => rowData.SymbolId == SymbolId.BindOff);

            int firstId = leftFreeElections.FirstOrDefault()?.RowIndex ?? 0;
            int lastId = leftFreeElections.LastOrDefault()?.RowIndex ?? -1;
            // Sums racking over the tile rows between the first and last row carrying this mark,
            // leaving out flat and inflat entries. A mark with no rows gives an empty row range,
            // so nothing is summed.
            int leftFreeFlatValue = keRacking.Where(i => firstId <= i.rowIndex && i.rowIndex <= lastId &&
                true /* other version: i.max != RackingMax.inflat */ && true /* other version: i.max != RackingMax.flat */).Sum(s => s.value);

            // Same row-window racking sum as above, repeated for each remaining list; the four
            // sums are combined into startRackingInfo.value below.
            firstId = middlePointAppendMarkRanges.FirstOrDefault()?.RowIndex ?? 0;
            lastId = middlePointAppendMarkRanges.LastOrDefault()?.RowIndex ?? -1;
            int middlePointAppendFlatValue = keRacking.Where(i => firstId <= i.rowIndex && i.rowIndex <= lastId &&
                true /* other version: i.max != RackingMax.inflat */ && true /* other version: i.max != RackingMax.flat */).Sum(s => s.value);

            firstId = bodyMarkRanges.FirstOrDefault()?.RowIndex ?? 0;
            lastId = bodyMarkRanges.LastOrDefault()?.RowIndex ?? -1;
            int bodyMarkFlatValue = keRacking.Where(i => firstId <= i.rowIndex && i.rowIndex <= lastId &&
                true /* other version: i.max != RackingMax.inflat */ && true /* other version: i.max != RackingMax.flat */).Sum(s => s.value);

            firstId = rightFreeElections.FirstOrDefault()?.RowIndex ?? 0;
            lastId = rightFreeElections.LastOrDefault()?.RowIndex ?? -1;
            int rightFreeFlatValue = keRacking.Where(i => firstId <= i.rowIndex && i.rowIndex <= lastId &&
                true /* other version: i.max != RackingMax.inflat */ && true /* other version: i.max != RackingMax.flat */).Sum(s => s.value);

            // First matching range across all selected rows; with none, its length counts as 0.
            // This field's value is reused by the right-to-left branch to turn an end needle into
            // a start xPos.
            var leftFreeElection = leftFreeElections.SelectMany(s => s.RangeMarkRanges).
                FirstOrDefault(n => false /* other version: n.RangeMark == NeedleRangeMark.LeftFreeElectionRange */);
            this.lengthMarkRangeStart = leftFreeElection != null ? leftFreeElection.ToNeedle - leftFreeElection.FromNeedle + 1 : 0;

            var outsideLeftRightRun = middlePointAppendMarkRanges.SelectMany(s => s.RangeMarkRanges).
                FirstOrDefault(n => false /* other version: n.RangeMark == NeedleRangeMark.AppendMarkForMiddlePointRange */);
            int lengthMarkRange = outsideLeftRightRun != null ? outsideLeftRightRun.ToNeedle - outsideLeftRightRun.FromNeedle + 1 : 0;

            var bodyMarkRun = bodyMarkRanges.SelectMany(s => s.RangeMarkRanges).
                FirstOrDefault(n => false /* other version: n.RangeMark == NeedleRangeMark.BodyMarkForMiddlePointRange */);
            int lengthBodyMarkRun = bodyMarkRun != null ? bodyMarkRun.ToNeedle - bodyMarkRun.FromNeedle + 1 : 0;

            var rightFreeElection = rightFreeElections.SelectMany(s => s.RangeMarkRanges).
                FirstOrDefault(n => false /* other version: n.RangeMark == NeedleRangeMark.RightFreeElectionRange */);
            int lengthMarkRangeEnd = rightFreeElection != null ? rightFreeElection.ToNeedle - rightFreeElection.FromNeedle + 1 : 0;

            int bodyMarkRangeLength = 0;
            // Computed only when both outer ranges exist: the span from the lower FromNeedle to
            // the higher ToNeedle, minus all LyLongKnot search needles. Example: ranges 10–14 and
            // 20–24 with 3 search needles give 24-10+1-3 = 12.
            if (leftFreeElection != null && rightFreeElection != null)
            {
                int searchLength = searchRowRanges.Where(s => SymbolId.LyLongKnot == s.symbol).Sum(s => s.span.Count);
                bodyMarkRangeLength = Math.Abs(Math.Max(leftFreeElection.ToNeedle, rightFreeElection.ToNeedle) -
                    Math.Min(leftFreeElection.FromNeedle, rightFreeElection.FromNeedle) + 1 - searchLength);
            }

            // Room left for the body: total width minus the right range and the absolute gap.
            // Example: width 30, right length 4, gap -6 gives 20.
            int lengthBodyMarkRange = originalWidth - lengthRightFreeElection - Math.Abs(middleSpace);

            // The body room minus the covered length must split into whole steps; e.g. (20-12) % 4
            // = 0 passes. The step must be nonzero or this modulo throws.
            if ((lengthBodyMarkRange - bodyMarkRangeLength) % Math.Abs(leftToRightOffset) != 0)
            {
                // add not-suitable-message!
                IRowData row = this.actRangeInfo.Row;
                var startNeedle = this.actRangeInfo.IsLeftSideAtShapeBorder ? this.actRangeInfo.FromNeedle : this.actRangeInfo.ToNeedle;

                Position<uint> pos = State.GetPositionIdsAtIndex(startNeedle, row.RowIndex);
                var infoPoints = new List<string>(1) { this.searchSyntaxGenerator.SearchPointById(pos.X, pos.Y) };

                AddMessageBindingOff(new BIO_RangeNotSuitableMessage(State, infoPoints, pos));

                return false;
            }

            // Left-to-right: marks start at FromNeedle and move right, and every xPos is the start
            // needle of its mark.
            if (this.isMarkRangesLeftToRight)
            {
                int leftFreeElectionAtEndInPercent = 0;
                // Takes the first LyLongKnot search range, or null; both offsets below stay 0 when
                // it or the needed range is missing.
                var searchLeftFreeElectionLength = this.searchRowRanges.Find(e => e.symbol == SymbolId.LyLongKnot);
                if (searchLeftFreeElectionLength != null && leftFreeElection != null)
                {
                    // How far the left range begins after the search start; this shifts the first
                    // mark in from FromNeedle.
                    leftFreeElectionAtEndInPercent = leftFreeElection.FromNeedle -
                        searchLeftFreeElectionLength.span.Start;
                }

                int insertStart = this.actRangeInfo.FromNeedle + leftFreeElectionAtEndInPercent;

                int middlePointEndPercentOfSearch = 0;
                if (searchLeftFreeElectionLength != null && rightFreeElection != null)
                {
                    // Needles from the right range's end to the search span's last needle (Start +
                    // Count - 1). Example: start 8, count 20, right ToNeedle 24 gives 3.
                    middlePointEndPercentOfSearch = searchLeftFreeElectionLength.span.Start +
                        searchLeftFreeElectionLength.span.Count - rightFreeElection.ToNeedle - 1;
                }

                lengthBodyMarkRange -= middlePointEndPercentOfSearch;

                // With no body room left, only the left and right marks are placed, one gap apart.
                if (lengthBodyMarkRange == 0)
                {
                    InsertMarkRangeInfo insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart,
                        mark = NeedleRangeMark.LeftFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    insertStart += middleSpace;

                    insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart,
                        mark = NeedleRangeMark.RightFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    // The sum is narrowed to sbyte; in an unchecked context, totals outside
                    // -128..127 wrap.
                    startRackingInfo.value = (sbyte)(leftFreeFlatValue + rightFreeFlatValue);
                    startRackingInfo.rowIndex = rowData.RowIndex;
                }
                else
                {
                    // Mark order in markRanges is left, append, the body marks, then right; the
                    // racking total grows with each body mark.
                    InsertMarkRangeInfo insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart,
                        mark = NeedleRangeMark.LeftFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    insertStart += middleSpace;

                    insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart,
                        mark = NeedleRangeMark.AppendMarkForMiddlePointRange,
                    };
                    this.markRanges.Add(insert);

                    startRackingInfo.value = (sbyte)(leftFreeFlatValue + middlePointAppendFlatValue + rightFreeFlatValue);

                    // The loop runs (room - |step|) / |step| times because the post-decrement test
                    // stops at zero. Example: room 12 and step 4 give 2 body marks, each one step
                    // further on.
                    for (int i = (lengthBodyMarkRange - Math.Abs(leftToRightOffset)) / Math.Abs(leftToRightOffset); i-- > 0;)
                    {
                        insertStart += leftToRightOffset;

                        insert = new InsertMarkRangeInfo()
                        {
                            xPos = insertStart,
                            mark = NeedleRangeMark.BodyMarkForMiddlePointRange,
                        };
                        this.markRanges.Add(insert);

                        startRackingInfo.value = (sbyte)(startRackingInfo.value + bodyMarkFlatValue);
                    }

                    // The last offset entry moves from the final body mark to the right mark's
                    // position.
                    insertStart += lastLeftRightRunExtension;

                    insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart,
                        mark = NeedleRangeMark.RightFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    startRackingInfo.rowIndex = rowData.RowIndex;
                }
            }
            else
            {
                // Right-to-left mirrors the other branch: the walk starts at ToNeedle and tracks
                // end needles. Each xPos subtracts its mark's length and adds 1 to store the start
                // needle, e.g. end 50 with length 5 gives 46.
                var searchMiddlePointLength = this.searchRowRanges.Find(e => e.symbol == SymbolId.LyLongKnot);

                int middlePointEndPercentOfSearch = 0;
                if (searchMiddlePointLength != null && leftFreeElection != null)
                {
                    // Here the tail after the left range shifts the starting end needle in from
                    // ToNeedle.
                    middlePointEndPercentOfSearch = searchMiddlePointLength.span.Start +
                        searchMiddlePointLength.span.Count - leftFreeElection.ToNeedle - 1;
                }

                int insertStart = this.actRangeInfo.ToNeedle - middlePointEndPercentOfSearch;

                int leftFreeElectionAtEndInPercent = 0;
                if (searchMiddlePointLength != null && rightFreeElection != null)
                {
                    // The offset of the right range from the search start is the amount taken off
                    // the body room in this direction.
                    leftFreeElectionAtEndInPercent = rightFreeElection.FromNeedle -
                        searchMiddlePointLength.span.Start;
                }

                lengthBodyMarkRange -= leftFreeElectionAtEndInPercent;

                // Same two-mark case as left-to-right, but each position is converted from end
                // needle to start needle.
                if (lengthBodyMarkRange == 0)
                {
                    InsertMarkRangeInfo insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart - this.lengthMarkRangeStart + 1,
                        mark = NeedleRangeMark.LeftFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    insertStart += middleSpace;

                    insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart - lengthMarkRangeEnd + 1,
                        mark = NeedleRangeMark.RightFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    startRackingInfo.value = (sbyte)(leftFreeFlatValue + rightFreeFlatValue);
                    startRackingInfo.rowIndex = rowData.RowIndex;
                }
                else
                {
                    InsertMarkRangeInfo insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart - this.lengthMarkRangeStart + 1,
                        mark = NeedleRangeMark.LeftFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    insertStart += middleSpace;

                    // The append mark's length, not the left mark's, converts this end position
                    // into its start.
                    insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart - lengthMarkRange + 1,
                        mark = NeedleRangeMark.AppendMarkForMiddlePointRange,
                    };
                    this.markRanges.Add(insert);

                    startRackingInfo.value = (sbyte)(leftFreeFlatValue + middlePointAppendFlatValue + rightFreeFlatValue);

                    // Same loop count as the left-to-right branch. The signed step is added as is,
                    // so its sign decides which way the marks move.
                    for (int i = (lengthBodyMarkRange - Math.Abs(leftToRightOffset)) / Math.Abs(leftToRightOffset); i-- > 0;)
                    {
                        insertStart += leftToRightOffset;

                        // Body marks convert using the body range's length.
                        insert = new InsertMarkRangeInfo()
                        {
                            xPos = insertStart - lengthBodyMarkRun + 1,
                            mark = NeedleRangeMark.BodyMarkForMiddlePointRange,
                        };
                        this.markRanges.Add(insert);

                        startRackingInfo.value = (sbyte)(startRackingInfo.value + bodyMarkFlatValue);
                    }

                    // Final extension before the right mark, whose start comes from the right
                    // range's length.
                    insertStart += lastLeftRightRunExtension;

                    insert = new InsertMarkRangeInfo()
                    {
                        xPos = insertStart - lengthMarkRangeEnd + 1,
                        mark = NeedleRangeMark.RightFreeElectionRange,
                    };
                    this.markRanges.Add(insert);

                    startRackingInfo.rowIndex = rowData.RowIndex;
                }
            }

            // Reached only after every mark for the chosen direction is in markRanges and
            // startRackingInfo holds the row index and racking total.
            return true;
        }
    }
}
