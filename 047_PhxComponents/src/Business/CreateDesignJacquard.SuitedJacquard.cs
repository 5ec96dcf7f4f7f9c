/*
 * Turns per-row color ranges into jacquard table entries and writes their keys into the pattern.
 * PerformIntersection cuts a row into needle runs where the stacked color ranges and the selection
 * spans stay the same. It stores the selected runs in jacInfoOfRow, each with its ranked colors.
 * CreateSuitedJacquardOfRanges merges neighbouring entries from jacInfoAll and handles entries
 * with the same color sequence together, each group getting a tile and a new or reused table
 * entry. It marks that group's needles in workingArea and restores workingArea afterwards.
 * ChangeColorsInWorkingArea swaps colors at the needles marked in workingArea, and ComputeOffset
 * sets the placement offset.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;
using Phx.Components.Infrastructure;
using Phx.Components.Business.Messages;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;

namespace Phx.Components.Business
{
    /// <summary>
    /// Manages the creation of jacquard tables based on defined ranges of color usage.
    /// Evaluates color transitions across rows, determines dominant colors, and applies the correct tile dimensions and table entries for each segment.
    /// </summary>
    internal partial class CreateDesignJacquard : ICreateDesignJacquard
    {
        /// <summary>
        /// Orchestrates the creation of jacquard tables based on color usage in the current pattern state.
        /// First, it splits the jacquard selections into occurred color ranges and merges overlapping entries.
        /// Then it generates the jacquard data and writes it into the jacquard table, optionally merging with existing entries as needed.
        /// </summary>
        private void CreateSuitedJacquardOfRanges(List<KeTile> tiles, bool? mergeIfPossible)
        {
            // first merge ranges that have overlaps to prevent double processing
            List<JacInfo> jacInfoOfRows = new List<JacInfo>();
            // GroupBy keeps the source order inside each group, so only entries that follow each
            // other in jacInfoAll for the same row are tested for merging.
            foreach (IGrouping<IRowData, JacInfo> g in jacInfoAll.GroupBy(info => info.Row))
            {
                JacInfo[] jacInfosOfRow = g.ToArray();
                // Each run of neighbours starts from GetCopy of its first entry, and only the
                // merged results go back into jacInfoAll below.
                JacInfo mergedJacInfo = jacInfosOfRow[0].GetCopy();
                for (int i = 1; i < jacInfosOfRow.Length; i++)
                {
                    // Example: entries covering needles 0..4 and 5..9 that pass this check become
                    // one entry for 0..9 whose color list holds the colors of both.
                    if (mergedJacInfo.IsNeighbourWithSameMainColorOf(jacInfosOfRow[i]))
                    {
                        mergedJacInfo.FromNeedle = Math.Min(mergedJacInfo.FromNeedle, jacInfosOfRow[i].FromNeedle);
                        mergedJacInfo.ToNeedle = Math.Max(mergedJacInfo.ToNeedle, jacInfosOfRow[i].ToNeedle);

                        foreach (ColorWithRank c in jacInfosOfRow[i].ColorsWithRank)
                        {
                            if (!mergedJacInfo.ColorsWithRank.Select(info => info.ColorIndex).Contains(c.ColorIndex))
                            {
                                // A color only the later entry has gets a rank equal to the merged
                                // list's count before insertion and is placed at the front of the
                                // list.
                                c.Rank = mergedJacInfo.ColorsWithRank.Count;
                                mergedJacInfo.ColorsWithRank.Insert(0, c);
                            }
                        }
                    }
                    else
                    {
                        // A gap or a different main color closes the current run, and the next
                        // entry starts a new one.
                        jacInfoOfRows.Add(mergedJacInfo);
                        mergedJacInfo = jacInfosOfRow[i].GetCopy();
                    }
                }
                jacInfoOfRows.Add(mergedJacInfo);
            }

            // From here on jacInfoAll holds only merged entries, so an overlap is never processed
            // twice.
            jacInfoAll.Clear();
            jacInfoAll.AddRange(jacInfoOfRows);

            // Array.Clone copies only the array of BitArray references. Rows are replaced with new
            // BitArrays below rather than changed in place, so the saved rows stay intact for the
            // restore at the end.
            BitArray[] originalWorkingArea = (BitArray[])workingArea.Clone();

            List<CJA_KeNoTileFoundMessage> cJA_KeNoTileFoundMessages = new();

            // The Where is evaluated lazily, so entries flagged IsProcessed by the inner loop
            // during an earlier pass are skipped here.
            foreach (JacInfo jacInfoTuple in jacInfoAll.Where(e => e.IsProcessed == false))
            {
                // Clear the working area before processing each jacInfo
                foreach (IRowData row in State.Rows)
                {
                    // workingArea must hold only the needles of the current group when
                    // JacquardKeToArea runs, so every row is reset to all false first.
                    workingArea[row.RowIndex] = new(State.NrOfNeedles, false);
                }
                INeedleDataColorIndexFront rowData = jacInfoTuple.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                HashSet<Key16> colorIndices = [];
                // Marking the entry first keeps the inner loop from adding it again when it meets
                // its own identical color list.
                jacInfoTuple.IsProcessed = true;

                for (int iNeedle = jacInfoTuple.FromNeedle; iNeedle <= jacInfoTuple.ToNeedle; iNeedle++)
                {
                    workingArea[jacInfoTuple.Row.RowIndex].Set(iNeedle, true);

                    Key16 colorKey = new(rowData[iNeedle].GetColorKeyMainNumber());
                    colorIndices.Add(colorKey);
                }

                List<Key16> colorKeysList = [];

                foreach (ColorWithRank colorRank in jacInfoTuple.ColorsWithRank)
                {
                    colorKeysList.Add(colorRank.ColorIndex);
                }

                // Every other unprocessed entry with exactly the same color keys in the same order
                // joins this group, and its needles are marked too. All of them therefore share
                // one table entry.
                foreach (JacInfo jacInfo in jacInfoAll)
                {
                    List<Key16> colorKeysListNext = [];

                    foreach (ColorWithRank colorRank in jacInfo.ColorsWithRank)
                    {
                        colorKeysListNext.Add(colorRank.ColorIndex);
                    }

                    INeedleDataColorIndexFront rowDataNext = jacInfo.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                    if (colorKeysList.SequenceEqual(colorKeysListNext) && jacInfo.IsProcessed == false)
                    {
                        for (int iNeedle = jacInfo.FromNeedle; iNeedle <= jacInfo.ToNeedle; iNeedle++)
                        {
                            workingArea[jacInfo.Row.RowIndex].Set(iNeedle, true);

                            Key16 colorKey = new(rowDataNext[iNeedle].GetColorKeyMainNumber());
                            colorIndices.Add(colorKey);
                        }
                        jacInfo.IsProcessed = true;
                    }
                }
                // The tile is chosen by the number of colors and the current picture side. Without
                // a matching tile the group gets no table entry and only produces a message.
                actJacTile = GetActTile(colorKeysList.Count, actPictureSide, tiles);
                if (actJacTile == null)
                {
                    // The position ids at the first and last needle of the leading entry give the
                    // search rectangle and pin position shown with the message.
                    var fromPosIds = State.GetPositionIdsAtIndex(jacInfoTuple.FromNeedle, jacInfoTuple.Row.RowIndex);
                    var toPosIds = State.GetPositionIdsAtIndex(jacInfoTuple.ToNeedle, jacInfoTuple.Row.RowIndex);

                    cJA_KeNoTileFoundMessages.Add(new(colorKeysList.Count, TranslationManager.Translation["JacquardPictureSide_" + actPictureSide.ToString()].ToString(), State, searchSyntaxGenerator.SearchRectangleById(fromPosIds.X, fromPosIds.Y, toPosIds.X, toPosIds.Y), fromPosIds));
                    continue;
                }

                // The new item starts as a copy of the item from the view model, with the next
                // free main key.
                ITableItemRefJacquard newItem = tableJacquard.CreateItem();
                actTableItemFromVM.CopyTo(newItem, false);

                newItem.Key = tableJacquard.GetNextFreeMainKey();
                // The view model's color list is copied with ToList before the loop, so removing
                // items from newItem does not disturb the iteration. Colors the group does not use
                // are removed.
                foreach (Key16 colorKey in actTableItemFromVM.ColorSequence1Items.ToList().Select(item => item.ColorKey).ToList())
                {
                    if (!colorKeysList.Contains(colorKey))
                    {
                        IJacquardColorItemRef item = newItem.ColorSequence1Items.FirstOrDefault(item => item.ColorKey.Key == colorKey.Key);
                        newItem.RemoveJacquardColorItem(item);
                    }
                }

                ITableItemRefJacquard tableItemMerge = null;

                // Merge candidates are existing entries with the same attributes that were not
                // created during this run.
                ITableItemRefJacquard[] tableItems = tableJacquard.Where(item => !this.actNewCreatedJacKeys.Contains(item.Key)).Where(item => HasSameAttributes(newItem, item, true)).ToArray();
                // With mergeIfPossible null, a merge happens only when exactly one candidate
                // exists, and ambiguity means a new entry. True takes the first candidate, and
                // false never merges with older entries.
                if (!mergeIfPossible.HasValue)
                {
                    if (tableItems.Length == 1)
                    {
                        tableItemMerge = tableItems.FirstOrDefault();
                    }
                }
                else
                {
                    if (mergeIfPossible.Value)
                    {
                        tableItemMerge = tableItems.FirstOrDefault();
                    }
                }

                // Entries already created or reused in this run are always checked next, so later
                // groups with the same attributes share one key.
                if (tableItemMerge == null)
                {
                    ITableItemRefJacquard[] tableItems2 = actCreatedJacKeys.Select(key => tableJacquard[key]).Where(item => HasSameAttributes(newItem, item, true)).ToArray();
                    if (tableItems2.Any())
                    {
                        tableItemMerge = tableItems2.FirstOrDefault();
                    }
                }

                // colors is replaced by newItem's color keys and passed to
                // CreateJacquardTableEntry when a new entry is needed.
                colors.Clear();
                colors = newItem.ColorSequence1Items.Select(a => a.ColorKey).ToList();

                Key16 key;

                // A reused key is written into the marked area with the attributes of newItem. It
                // goes into actCreatedJacKeys so later groups can match it.
                if (tableItemMerge != null)
                {
                    key = tableItemMerge.Key;
                    JacquardKeToArea(key, workingArea, newItem);
                    actCreatedJacKeys.Add(key);
                }
                else
                {
                    // A new entry also goes into actNewCreatedJacKeys, which keeps it out of the
                    // first candidate search for later groups.
                    key = CreateJacquardTableEntry(colors, newItem, (Key16)0);
                    JacquardKeToArea(key, workingArea, newItem);
                    actCreatedJacKeys.Add(key);
                    actNewCreatedJacKeys.Add(key);
                }
            }

            if (cJA_KeNoTileFoundMessages.Any())
            {
                // Missing-tile messages with the same color count and picture side are combined,
                // so the user sees one message per case with all affected places.
                foreach (IGrouping<(int colorCount, string pictureSide), CJA_KeNoTileFoundMessage> value in cJA_KeNoTileFoundMessages.GroupBy(msg => (msg.ColorCount, msg.PictureSide)))
                {
                    List<string> selectionQueries = [];
                    List<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions = [];
                    foreach (CJA_KeNoTileFoundMessage msg in value)
                    {
                        // Collect all queries for the group, because they are all similar.
                        selectionQueries.AddRange(msg.SelectionQueries);
                        // Only the first pin position of each message is kept, and its control
                        // data kind is left null.
                        pinPositions.Add((msg.PinPositions.FirstOrDefault().X, msg.PinPositions.FirstOrDefault().Y, null));
                    }

                    var cJA_KeNoTileFoundMessage = new CJA_KeNoTileFoundMessage(value.Key.colorCount, value.Key.pictureSide, State, selectionQueries, pinPositions);
                    messages.Add(cJA_KeNoTileFoundMessage);
                }
            }
            // Restores the rows saved before processing, so callers see workingArea as it was
            // before this method.
            originalWorkingArea.CopyTo(workingArea, 0);
        }

        /// <summary>
        /// With colorRanges [color 7 on needles 5..8] and a selection 6..10, the area widens to
        /// needles 4..9. The runs are 4, 5, 6..8 and 9. Only 6..8 (color 7) and 9 (no color) lie in
        /// the selection and become JacInfo entries.
        /// </summary>
        private void PerformIntersection(IRowData row, List<ColorRangeInfo> colorRanges, List<ColorRangeInfo> selectionSpans)
        {
            // Without color ranges there is nothing to split, and without selection spans no run
            // could be recorded.
            if (!colorRanges.Any() || !selectionSpans.Any())
            {
                return;
            }
            // There is one grid row per color range plus one final row for the selection. -1 means
            // empty, a color key marks a range, and -2 marks a selected needle.
            int[,] grid = new int[colorRanges.Count + 1, State.NrOfNeedles];

            for (int i = 0; i < colorRanges.Count + 1; i++)
            {
                for (int j = 0; j < State.NrOfNeedles; j++)
                {
                    grid[i, j] = -1;
                }
            }

            // The bounds come only from the color ranges and are widened by one needle, clamped to
            // the needle count, so the first and last runs are closed against empty columns.
            int minFromNeedle = colorRanges.Min(e => e.FromNeedle);
            int maxToNeedle = colorRanges.Max(e => e.ToNeedle);

            // widen the range by one needle on each side
            minFromNeedle = Math.Max(0, minFromNeedle - 1);
            maxToNeedle = Math.Min(State.NrOfNeedles - 1, maxToNeedle + 1);

            // Each range goes into the lowest earlier grid row whose needles over its span are
            // still free, otherwise into its own row i. Ranges that do not overlap therefore share
            // a row.
            for (int i = 0; i < colorRanges.Count; i++)
            {
                ColorRangeInfo range = colorRanges[i];
                int rowIndex = i;
                bool placed = false;

                for (int row2 = 0; row2 < i && !placed; row2++)
                {
                    bool free = true;
                    for (int col = range.FromNeedle; col <= range.ToNeedle; col++)
                    {
                        if (grid[row2, col] >= 0)
                        {
                            free = false;
                            break;
                        }
                    }

                    if (free)
                    {
                        rowIndex = row2;
                        placed = true;
                    }
                }

                for (int col = range.FromNeedle; col <= range.ToNeedle; col++)
                {
                    grid[rowIndex, col] = range.ColorIndex.Key;
                }
            }

            // The selection row is written after the colors, so selected needles outside the
            // widened bounds are never turned into columns.
            foreach (ColorRangeInfo selectionSpan in selectionSpans)
            {
                for (int col = selectionSpan.FromNeedle; col <= selectionSpan.ToNeedle; col++)
                {
                    grid[colorRanges.Count, col] = -2;
                }
            }

            // transform into a grouping by column
            List<List<int>> columns = new List<List<int>>();
            // Column k of the list stands for needle minFromNeedle + k, which is why needles are
            // computed back with minFromNeedle below.
            for (int col = minFromNeedle; col <= maxToNeedle; col++)
            {
                List<int> columnValues = new List<int>();
                for (int iGridRow = 0; iGridRow < colorRanges.Count + 1; iGridRow++)
                {
                    columnValues.Add(grid[iGridRow, col]);
                }
                columns.Add(columnValues);
            }

            if (!columns.Any())
            {
                return;
            }

            List<int> refColumn = columns.First();

            // jacInfoOfRow is replaced on every call, so it holds only the runs of this row after
            // the method returns.
            jacInfoOfRow = new();

            int jacFromNeedle = minFromNeedle;
            // if this is the only color column with its span
            if (columns.Count == 1)
            {
                var colorsWithRank = new HashSet<ColorWithRank>();

                var jacInfo = new JacInfo
                {
                    Row = row,
                    FromNeedle = minFromNeedle,
                    ToNeedle = maxToNeedle,
                    IsProcessed = false,
                    IsValid = true,
                    ColorsWithRank = new(),
                };

                // The single column is recorded only when its selection cell is -2, meaning the
                // needle is selected.
                if (refColumn.Last() == -2)
                {
                    int rank = 0;
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (refColumn[i] > -1)
                        {
                            ColorWithRank colorWithRank = new()
                            {
                                ColorIndex = (Key16)refColumn[i],
                                Rank = rank++
                            };
                            colorsWithRank.Add(colorWithRank);
                        }
                    }

                    jacInfo.ColorsWithRank = colorsWithRank.ToList();
                    jacInfo.ColorsWithRank.Sort(new RankComparer());
                    jacInfoOfRow.Add(jacInfo);
                }

                return;
            }
            // An empty column after the last needle closes the last run of columns as well.
            columns.Add(Enumerable.Repeat(-1, colorRanges.Count + 1).ToList());
            // create spans based on an the table 
            // grid, colorsCount + 1 (spanHeight) * actRowWidth
            // -1 no color, -2 selectionSpan
            // if there is a difference in the table create a new span, and intersect the information into a jacquard table entry
            for (int col = 1; col < columns.Count; col++)
            {
                // A column that differs from the reference ends the run before it. The run covers
                // jacFromNeedle through the needle of column col - 1.
                if (!columns[col].SequenceEqual(refColumn))
                {
                    var colorsWithRank = new HashSet<ColorWithRank>();

                    int count = columns[col - 1].Count;
                    refColumn = columns[col];

                    var jacInfo = new JacInfo
                    {
                        Row = row,
                        FromNeedle = jacFromNeedle,
                        ToNeedle = (col - 1) + minFromNeedle,
                        IsProcessed = false,
                        IsValid = true,
                        ColorsWithRank = new(),
                    };

                    // The run is recorded only when its selection cell is -2. Its colors are the
                    // non-negative cells, ranked from the top grid row down and then sorted with
                    // RankComparer.
                    if ((columns[col - 1].ElementAt(count - 1)) == -2)
                    {
                        int rank = 0;
                        int colorsInSpan = columns[col - 1].Count;
                        for (int i = 0; i < colorsInSpan; i++)
                        {
                            if (columns[col - 1].ElementAt(i) > -1)
                            {
                                ColorWithRank colorWithRank = new()
                                {
                                    ColorIndex = (Key16)columns[col - 1].ElementAt(i),
                                    Rank = rank++
                                };
                                colorsWithRank.Add(colorWithRank);
                            }
                        }

                        jacInfo.ColorsWithRank = colorsWithRank.ToList();
                        jacInfo.ColorsWithRank.Sort(new RankComparer());
                        jacInfoOfRow.Add(jacInfo);
                    }

                    // The next run starts at the needle of the differing column, which becomes the
                    // new reference.
                    jacFromNeedle = col + minFromNeedle;
                }
            }
        }

        /// <summary>
        /// Replaces colors at the needles marked in workingArea inside boundingRect on both front
        /// and rear. Each old color is mapped to the color at the same list position in
        /// newJacColors.
        /// </summary>
        private void ChangeColorsInWorkingArea(List<Key16> oldJacColors, List<Key16> newJacColors)
        {
            if (workingArea == null)
            {
                return;
            }

            // Sorted copies are used only for comparing sets, and the mapping below uses the lists
            // in their given order.
            Key16[] actColorsOrdered = oldJacColors.OrderBy(key => key).ToArray();
            Key16[] actColorsOrderedNew = newJacColors.OrderBy(key => key).ToArray();

            // Nothing changes when both lists hold the same colors, or when every new color
            // already appears among the old ones and the new list has no duplicates.
            if (actColorsOrdered.SequenceEqual(actColorsOrderedNew) || actColorsOrdered.Intersect(actColorsOrderedNew).SequenceEqual(actColorsOrderedNew))
            {
                return; // no change
            }

            List<Key16> nowColors = newJacColors;
            List<Key16> oldColors = oldJacColors;

            // Colors are replaced only when both lists have the same length. With different
            // lengths the method leaves the pattern unchanged.
            if (nowColors.Count == oldColors.Count)
            {
                for (int iRow = (int)boundingRect.Y; iRow < (int)boundingRect.Y + (int)boundingRect.Height; iRow++)
                {
                    IRowData row = State.GetRowByIndex(iRow);
                    INeedleDataColorIndexFrontRw frontColorsNf = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    INeedleDataColorIndexRearRw rearColorsNf = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    bool changedFront = false;
                    bool changedRear = false;
                    for (int iNeedle = (int)boundingRect.X; iNeedle < (int)boundingRect.X + (int)boundingRect.Width; iNeedle++)
                    {
                        if (workingArea[iRow].Get(iNeedle))
                        {
                            int colorIndex = 0;
                            bool processedFront = false;
                            bool processedRear = false;
                            // Example: old [3, 5] and new [3, 9] turn 5 into 9 and leave 3 as 3.
                            // colorIndex is the position of oldMainColor in oldColors.
                            foreach (Key16 oldMainColor in oldColors)
                            {
                                // The processed flags allow one replacement per needle and side.
                                // With old [3, 5] and new [5, 8], a 3 becomes 5 and is not turned
                                // again into 8 when the loop reaches the old 5.
                                if (frontColorsNf[iNeedle].Key == oldMainColor.Key && colorIndex < nowColors.Count && !processedFront)
                                {
                                    frontColorsNf[iNeedle] = nowColors[colorIndex];
                                    changedFront = true;
                                    processedFront = true;
                                }

                                if (rearColorsNf[iNeedle].Key == oldMainColor.Key && colorIndex < nowColors.Count && !processedRear)
                                {
                                    rearColorsNf[iNeedle] = nowColors[colorIndex];
                                    changedRear = true;
                                    processedRear = true;
                                }

                                colorIndex++;
                            }
                        }
                    }

                    // Rows are written back only when a side actually changed, and each side is
                    // set independently.
                    if (changedFront)
                    {
                        row.Set(NeedleDataKind.ColorIndexFront, frontColorsNf);
                    }

                    if (changedRear)
                    {
                        row.Set(NeedleDataKind.ColorIndexRear, rearColorsNf);
                    }
                }
            }
        }

        /// <summary>
        /// Both branches return true. X is always 0, and only Y depends on whether
        /// patternElementData is set.
        /// </summary>
        private bool ComputeOffset()
        {
            if (patternElementData != null)
            {
                actOffset.X = 0;
                actOffset.Y = 0;
                return true;
            }
            else
            {
                actOffset.X = 0;
                // Without patternElementData the offset starts on the row right after the one
                // FindLastRowOfStart returns.
                actOffset.Y = FindLastRowOfStart() + 1;
                return true;
            }
        }
    }
}
