/*
 * Checks the needle range marks of the color arrangement's rows between two row indexes against a
 * set of needle groups, and records each finding in the class's shared cacErrorMessages
 * dictionary. For every row in the window and every group, the first mark lying wholly inside that
 * group is either stacked onto the group's current rectangular area (same kind, start and width in
 * the next row) or starts a new area, and mismatches found on the way are reported. A second pass
 * then walks the collected areas of every group. Each finding carries a search query built by
 * searchSyntaxGenerator from column and row ids taken from ColorArrangement.StateData, so row and
 * column indexes must be valid there.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// This class is checks the checking only for the color arrangement.
    /// </summary>
    internal partial class CACheck : ICACheck
    {
        /// <summary>
        /// Takes one mark list per row index (rangeMarkRangesOfKe) and the needle groups to test
        /// (checkNeedleRanges, given as column-index spans), and returns true only when this call
        /// adds no finding; findings from earlier calls stay in cacErrorMessages and do not affect
        /// the result.
        /// </summary>
        private bool CheckNeedleRangeMarkAreas(int fromRowIndex, int toRowIndex, List<RowRange<NeedleRangeMark>>[] rangeMarkRangesOfKe, PhxSpan<int>[] checkNeedleRanges)
        {
            // The per-row array must hold an entry for toRowIndex; otherwise the method returns
            // false at once, without recording any message. fromRowIndex is not checked here, so
            // callers must pass a value from zero up to toRowIndex.
            if (rangeMarkRangesOfKe.Length <= toRowIndex)
            {
                return false;
            }
            // Starts true and is cleared by every branch that records a finding, so one finding
            // anywhere makes the method return false.
            bool noErrors = true;

            // When no row in the whole array holds a mark, not only rows in the window, all checks
            // are skipped and the method returns true.
            if (rangeMarkRangesOfKe.Any(a => a.Count > 0))
            {


                // Check for illegal Range marks
                List<RowRange<NeedleRangeMark>> illegalRangeMarks = rangeMarkRangesOfKe.SelectMany(a => a.Where(rm => true /* rm.Value != NeedleRangeMark.RepeatStart: other version */ &&
                        true /* rm.Value != NeedleRangeMark.SeparateRepeat: other version */ &&
                        true /* rm.Value != NeedleRangeMark.Collapsed: other version */ &&
                        true /* rm.Value != NeedleRangeMark.Normal: other version */)).ToList();
                // Each collected mark is reported with a one-row rectangle covering the columns it
                // spans.
                if (illegalRangeMarks.Any())
                {
                    foreach (var range in illegalRangeMarks)
                    {
                        // Finds the row whose mark list holds this mark, so the row id can be
                        // looked up from that list's index in the array.
                        List<RowRange<NeedleRangeMark>> rmrRow = rangeMarkRangesOfKe.First(a => a.Contains(range));
                        var row = ColorArrangement.StateData.GetRowByIndex(rangeMarkRangesOfKe.IndexOf(rmrRow)).RowId;
                        var col = ColorArrangement.StateData.GetColumnByIndex(range.Span.Start).ColumnId;
                        // The last column index is Start plus Count minus one; a mark with Start 3
                        // and Count 5 spans column indexes 3 through 7, and both ends are turned
                        // into column ids for the rectangle.
                        var colEnd = ColorArrangement.StateData.GetColumnByIndex(range.Span.Start + range.Span.Count - 1).ColumnId;
                        var searchStr = searchSyntaxGenerator.SearchRectangleById(col, row, colEnd, row);

                        // Each message kind has one entry in the dictionary: the first finding
                        // creates the message with its position, and later findings of the same
                        // kind only add their search query, so the stored position is always that
                        // of the first finding.
                        if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksInvalidRangeMarks))
                        {
                            Position<uint> position = new Position<uint>(col, row);
                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidRangeMarks] = new CAC_RangeMarksInvalidRangeMarksMessage(this.ColorArrangement.StateData, searchStr, position);
                        }
                        else
                        {
                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidRangeMarks].SelectionQueries.Add(searchStr);
                        }

                        // Every reported mark clears the result, even when its message already
                        // existed.
                        noErrors = false;
                    }
                }


                // Get a list of repeat areas
                List<RepeatArea>[] repeatAreaLits = new List<RepeatArea>[ColorArrangement.StateData.NrOfNeedles];
                for (int n = 0; n < ColorArrangement.StateData.NrOfNeedles; n++)
                {
                    repeatAreaLits[n] = new List<RepeatArea>();
                }

                // Holds the position of the current group inside checkNeedleRanges, so each group
                // keeps its own area list in repeatAreaLits.
                int xFocusColorUseIndex;
                // Rows are walked from fromRowIndex to toRowIndex inclusive, in order, which the
                // stacking of areas below depends on.
                for (int i = fromRowIndex; i <= toRowIndex; i++)
                {
                    IRowData rowData = ColorArrangement.StateData.GetRowByIndex(i);

                    // A row whose lock instruction is InlayRow (an inlay row) must hold no range marks. The row
                    // is still checked further below, so one row can give several findings.
                    if (rangeMarkRangesOfKe[i].Any() && rowData.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == LockInstructionKind.InlayRow)
                    {
                        // The finding for an inlay row selects the whole row rather than a
                        // rectangle.
                        var searchStr = searchSyntaxGenerator.SearchRowById(rowData.RowId);
                        if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksInInlayRow))
                        {
                            // The stored position uses the start column of the first mark in the
                            // row, which exists because the row was just found to hold marks.
                            uint col = ColorArrangement.StateData.GetColumnByIndex(rangeMarkRangesOfKe[i].First().Span.Start).ColumnId;
                            Position<uint> position = new Position<uint>(col, rowData.RowId);
                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInInlayRow] = new CAC_RangeMarksInInlayRowMessage(this.ColorArrangement.StateData, searchStr, position);
                        }
                        else
                        {
                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInInlayRow].SelectionQueries.Add(searchStr);
                        }

                        noErrors = false;
                    }

                    // Reset for every row so the counter matches the group index again in the loop
                    // below.
                    xFocusColorUseIndex = -1;
                    foreach (var checkNeedles in checkNeedleRanges)
                    {
                        xFocusColorUseIndex++;
                        // Keeps only marks starting at or after the group's start and ending at or
                        // before its end, where the end is exclusive. For a group with Start 10
                        // and Count 8 (columns 10 to 17), a mark with Start 12 and Count 6 ends at
                        // 18 and is kept, while Count 7 ends at 19 and is dropped; marks that
                        // straddle a group edge are ignored for that group.
                        var filteredList = rangeMarkRangesOfKe[i].Where(a => a.Span.Start >= checkNeedles.Start && !(a.Span.Start + a.Span.Count > checkNeedles.Start + checkNeedles.Count)).ToList();
                        if (filteredList.Any())
                        {
                            // A group may hold only one mark per row, so every mark after the
                            // first in list order is reported as one too many, each with its own
                            // rectangle.
                            if (filteredList.Count > 1)
                            {
                                // Starts at 1 so the first mark is not reported here; it is the
                                // one checked further below.
                                for (int n = 1; n < filteredList.Count; n++)
                                {
                                    var col = ColorArrangement.StateData.GetColumnByIndex(filteredList[n].Span.Start).ColumnId;
                                    var colEnd = ColorArrangement.StateData.GetColumnByIndex(filteredList[n].Span.Start + filteredList[n].Span.Count - 1).ColumnId;
                                    var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                    if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksTooManyRanges))
                                    {
                                        Position<uint> position = new Position<uint>(col, rowData.RowId);
                                        this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksTooManyRanges] = new CAC_RangeMarksTooManyRangesMessage(this.ColorArrangement.StateData, searchStr, position);
                                    }
                                    else
                                    {
                                        this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksTooManyRanges].SelectionQueries.Add(searchStr);
                                    }

                                    // The extra marks are reported only; they are never added to
                                    // an area list.
                                    noErrors = false;
                                }
                            }

                            // Check if the Range mark is definied correctly for the current x-Focusing group
                            bool AddRepeatArea = true;
                            // Only the first mark of the group in this row takes part in the area
                            // checks.
                            var rowRange = filteredList.First();
                            // With no recorded area the group has nothing to compare against yet,
                            // so the else-branch further below handles that case.
                            if (repeatAreaLits[xFocusColorUseIndex].Any())
                            {
                                // Same kind as the last area: the mark must continue that area
                                // exactly, or it is reported.
                                if (repeatAreaLits[xFocusColorUseIndex].Last().RepeatRangeKind == rowRange.Value)
                                {
                                    // The mark continues the last area only if start and width
                                    // match and the area ends right above row i. An area starting
                                    // at row 4 with CntY 3 covers rows 4 to 6, and at row 7 the
                                    // sum 4 + 3 equals 7, so the area grows to CntY 4.
                                    if (repeatAreaLits[xFocusColorUseIndex].Last().startPos.X == rowRange.Span.Start && repeatAreaLits[xFocusColorUseIndex].Last().CntX == rowRange.Span.Count && repeatAreaLits[xFocusColorUseIndex].Last().startPos.Y + repeatAreaLits[xFocusColorUseIndex].Last().CntY == i)
                                    {
                                        AddRepeatArea = false;
                                        // The area is changed in place inside the list, which
                                        // works because RepeatArea is a reference type (it is
                                        // compared to null further below).
                                        repeatAreaLits[xFocusColorUseIndex].Last().CntY++;
                                    }
                                    else
                                    {


                                        // Same kind but another start, another width or a row gap:
                                        // reported as a size mismatch, and because AddRepeatArea
                                        // stays true a new area is still started at this row.
                                        var col = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start).ColumnId;
                                        var colEnd = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start + rowRange.Span.Count - 1).ColumnId;
                                        var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                        if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksSameRangeSameWidth))
                                        {
                                            Position<uint> position = new Position<uint>(col, rowData.RowId);
                                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksSameRangeSameWidth] = new CAC_RangeMarksSameRangeSameWidthMessage(this.ColorArrangement.StateData, searchStr, position);
                                        }
                                        else
                                        {
                                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksSameRangeSameWidth].SelectionQueries.Add(searchStr);
                                        }

                                        noErrors = false;
                                    }
                                }
                                else
                                {
                                    // A different kind must start directly below the last area.
                                    // When the last area started at row 2 with CntY 2, it ends
                                    // before row 4, so a mark of another kind at row 6 has a gap
                                    // (4 < 6) and is reported.
                                    if (true /* rowRange.Value != NeedleRangeMark.Normal: other version */ && repeatAreaLits[xFocusColorUseIndex].Last().startPos.Y + repeatAreaLits[xFocusColorUseIndex].Last().CntY < i)
                                    {


                                        var col = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start).ColumnId;
                                        var colEnd = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start + rowRange.Span.Count - 1).ColumnId;
                                        var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                        if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksNoGapAllowed))
                                        {
                                            Position<uint> position = new Position<uint>(col, rowData.RowId);
                                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksNoGapAllowed] = new CAC_RangeMarksNoGapAllowedMessage(this.ColorArrangement.StateData, searchStr, position);
                                        }
                                        else
                                        {
                                            this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksNoGapAllowed].SelectionQueries.Add(searchStr);
                                        }

                                        noErrors = false;
                                    }
                                    if (false /* rowRange.Value == NeedleRangeMark.RepeatStart: other version */)
                                    {
                                        if (true /* repeatAreaLits[xFocusColorUseIndex].Last().RepeatRangeKind != NeedleRangeMark.Normal: other version */)
                                        {


                                            var col = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start).ColumnId;
                                            var colEnd = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start + rowRange.Span.Count - 1).ColumnId;
                                            var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                            if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksInvalidOrder))
                                            {
                                                Position<uint> position = new Position<uint>(col, rowData.RowId);
                                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidOrder] = new CAC_RangeMarksInvalidOrderMessage(this.ColorArrangement.StateData, searchStr, position);
                                            }
                                            else
                                            {
                                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidOrder].SelectionQueries.Add(searchStr);
                                            }

                                            noErrors = false;
                                        }
                                    }
                                    else if (false /* rowRange.Value == NeedleRangeMark.SeparateRepeat: other version */)
                                    {
                                        if (true /* repeatAreaLits[xFocusColorUseIndex].Last().RepeatRangeKind != NeedleRangeMark.RepeatStart: other version */)
                                        {


                                            var col = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start).ColumnId;
                                            var colEnd = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start + rowRange.Span.Count - 1).ColumnId;
                                            var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                            if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksInvalidOrder))
                                            {
                                                Position<uint> position = new Position<uint>(col, rowData.RowId);
                                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidOrder] = new CAC_RangeMarksInvalidOrderMessage(this.ColorArrangement.StateData, searchStr, position);
                                            }
                                            else
                                            {
                                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidOrder].SelectionQueries.Add(searchStr);
                                            }

                                            noErrors = false;
                                        }
                                        else
                                        {
                                            if (rowRange.Span.Count != repeatAreaLits[xFocusColorUseIndex].Last().CntX)
                                            {


                                                var col = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start).ColumnId;
                                                var colEnd = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start + rowRange.Span.Count - 1).ColumnId;
                                                var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                                if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksInvalidSizeX))
                                                {
                                                    Position<uint> position = new Position<uint>(col, rowData.RowId);
                                                    this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidSizeX] = new CAC_RangeMarksInvalidSizeXMessage(this.ColorArrangement.StateData, searchStr, position);
                                                }
                                                else
                                                {
                                                    this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidSizeX].SelectionQueries.Add(searchStr);
                                                }

                                                noErrors = false;
                                            }
                                        }
                                    }
                                    else if (false /* rowRange.Value == NeedleRangeMark.Collapsed: other version */)
                                    {
                                        if (true /* repeatAreaLits[xFocusColorUseIndex].Last().RepeatRangeKind != NeedleRangeMark.SeparateRepeat: other version */)
                                        {


                                            var col = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start).ColumnId;
                                            var colEnd = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start + rowRange.Span.Count - 1).ColumnId;
                                            var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                            if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksInvalidOrder))
                                            {
                                                Position<uint> position = new Position<uint>(col, rowData.RowId);
                                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidOrder] = new CAC_RangeMarksInvalidOrderMessage(this.ColorArrangement.StateData, searchStr, position);
                                            }
                                            else
                                            {
                                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidOrder].SelectionQueries.Add(searchStr);
                                            }


                                            noErrors = false;
                                        }
                                        else
                                        {
                                            var currentRepeatArea = repeatAreaLits[xFocusColorUseIndex].Last();
                                            var RepeatAreaReferenz = repeatAreaLits[xFocusColorUseIndex].FirstOrDefault(a => false /* a.RepeatRangeKind == NeedleRangeMark.RepeatStart: other version */ && a.startPos.Y + a.CntY == currentRepeatArea.startPos.Y);
                                            if (RepeatAreaReferenz != null)
                                            {
                                                if (RepeatAreaReferenz.CntY != currentRepeatArea.CntY) 
                                                {


                                                    var col = ColorArrangement.StateData.GetColumnByIndex(currentRepeatArea.startPos.X).ColumnId;
                                                    var colEnd = ColorArrangement.StateData.GetColumnByIndex(currentRepeatArea.startPos.X + currentRepeatArea.CntX - 1).ColumnId;
                                                    var rowId = ColorArrangement.StateData.GetRowByIndex(currentRepeatArea.startPos.Y).RowId;
                                                    var rowId2 = ColorArrangement.StateData.GetRowByIndex(currentRepeatArea.startPos.Y + currentRepeatArea.CntY - 1).RowId;
                                                    var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowId, colEnd, rowId2);

                                                    if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksInvalidSizeY))
                                                    {
                                                        Position<uint> position = new Position<uint>(col, rowId);
                                                        this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidSizeY] = new CAC_RangeMarksInvalidSizeYMessage(this.ColorArrangement.StateData, searchStr, position);
                                                    }
                                                    else
                                                    {
                                                        this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksInvalidSizeY].SelectionQueries.Add(searchStr);
                                                    }


                                                    noErrors = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (true /* rowRange.Value != NeedleRangeMark.Normal: other version */)
                            {



                                var col = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start).ColumnId;
                                var colEnd = ColorArrangement.StateData.GetColumnByIndex(rowRange.Span.Start + rowRange.Span.Count - 1).ColumnId;
                                var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowData.RowId, colEnd, rowData.RowId);

                                if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarksFirstRangeKind))
                                {
                                    Position<uint> position = new Position<uint>(col, rowData.RowId);
                                    this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksFirstRangeKind] = new CAC_RangeMarksFirstRangeKindMessage(this.ColorArrangement.StateData, searchStr, position);
                                }
                                else
                                {
                                    this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarksFirstRangeKind].SelectionQueries.Add(searchStr);
                                }

                                noErrors = false;
                            }

                            // A new area starts at row i with height one and the mark's start,
                            // width and kind; later rows can only grow it through the continuation
                            // test above.
                            if (AddRepeatArea)
                            {
                                RepeatArea listElement = new RepeatArea();
                                listElement.startPos.X = rowRange.Span.Start;
                                listElement.startPos.Y = i;
                                listElement.CntX = rowRange.Span.Count;
                                listElement.CntY = 1;
                                listElement.RepeatRangeKind = rowRange.Value;
                                repeatAreaLits[xFocusColorUseIndex].Add(listElement);
                            }
                        }
                    }
                }
                // Second pass, after all rows: the counter is reset and walked in the same order
                // as checkNeedleRanges, so each group meets its own area list again.
                xFocusColorUseIndex = -1;
                foreach (var checkNeedles in checkNeedleRanges)
                {
                    xFocusColorUseIndex++;
                    // Groups with no recorded area produce no findings in this pass.
                    if (repeatAreaLits[xFocusColorUseIndex].Any())
                    {
                        if (repeatAreaLits[xFocusColorUseIndex].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.Normal: other version */) &&
                           repeatAreaLits[xFocusColorUseIndex].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.RepeatStart: other version */) &&
                           repeatAreaLits[xFocusColorUseIndex].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.SeparateRepeat: other version */) &&
                           repeatAreaLits[xFocusColorUseIndex].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.Collapsed: other version */))
                        {
                            continue;
                        }


                        // Each recorded area of the group is reported with one rectangle covering
                        // all its rows.
                        foreach (var repeatArea in repeatAreaLits[xFocusColorUseIndex])
                        {


                            // The rectangle runs from the area's first to last column and row. An
                            // area at startPos (5, 2) with CntX 4 and CntY 3 spans column indexes
                            // 5 to 8 and row indexes 2 to 4, and these indexes are turned into ids
                            // before the query is built.
                            var col = ColorArrangement.StateData.GetColumnByIndex(repeatArea.startPos.X).ColumnId;
                            var colEnd = ColorArrangement.StateData.GetColumnByIndex(repeatArea.startPos.X + repeatArea.CntX - 1).ColumnId;
                            var rowId = ColorArrangement.StateData.GetRowByIndex(repeatArea.startPos.Y).RowId;
                            var rowId2 = ColorArrangement.StateData.GetRowByIndex(repeatArea.startPos.Y + repeatArea.CntY - 1).RowId;
                            var searchStr = searchSyntaxGenerator.SearchRectangleById(col, rowId, colEnd, rowId2);

                            // As with the other kinds, only the first missing-mark finding sets
                            // the message's position; the rest add their queries to it.
                            if (!this.cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_RangeMarkMissing))
                            {
                                Position<uint> position = new Position<uint>(col, rowId);
                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarkMissing] = new CAC_RangeMarkMissingMessage(this.ColorArrangement.StateData, searchStr, position);
                            }
                            else
                            {
                                this.cacErrorMessages[CACheckMessageKind.CAC_RangeMarkMissing].SelectionQueries.Add(searchStr);
                            }

                            noErrors = false;
                        }

                    }
                }
            }
            // False if this call recorded any finding in any of the checks above, true otherwise,
            // including the case where no row held a mark.
            return noErrors;
        }
    }
}
