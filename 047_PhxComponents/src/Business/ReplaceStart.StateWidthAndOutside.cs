/*
 * Widens, trims and fills the needle columns of a pattern state when start content is inserted,
 * and copies that content into the state. SetNewStateWidth measures the inside-shape column range
 * with GetMaxInsideShapeWidthOfPattern, can trim outside-form border columns with
 * RemoveOutsideFormColumnsAtBorderOfPattern, then adds needles on the right and left and marks
 * them outside form through SetRowsToOutside. Other helpers prepare inserted rows (outside form,
 * default color, floats on odd needles) and choose which source rows of a start module are taken.
 * WriteKeToState copies needle and control data of those rows into the target state span by span,
 * then removes CDCYCLE metadata from the source rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
    /// <inheritdoc cref="IReplaceStart" />
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Insert new needles to the left and right of the pattern area so that the new inserted content fits in.
        /// </summary>
        /// <param name="newDoublingExceedsLeft">Number of columns the new inserted content may exceed to the left.</param>
        /// <param name="newDoublingExceedsRight">Number of columns the new inserted content may exceed to the right.</param>
        private void SetNewStateWidth(int newDoublingExceedsLeft, int newDoublingExceedsRight
                                      , int oldDoublingExceedsLeft, int oldDoublingExceedsRight
                                      , IStateDataBase stateData)
        {
            // The old exceed values only matter here: if neither the old nor the new content
            // exceeds on either side, the width stays as it is.
            if (oldDoublingExceedsLeft == 0 && oldDoublingExceedsRight == 0
                                            && newDoublingExceedsLeft == 0 && newDoublingExceedsRight == 0) return;

            // Gives the outermost inside columns over all rows, or (-1, -1) when the scan never
            // moved a bound, in which case there is nothing to measure against.
            var (leftInsideMin, rightInsideMax) = GetMaxInsideShapeWidthOfPattern(stateData);

            // No inside shape needles found. We miss count information.
            if (leftInsideMin < 0)
                return;

            // After trimming, leftInsideMin is 0 and rightInsideMax is the last needle. Example:
            // 20 needles with inside range 3..15 lose columns 16..19 and 0..2, leaving 13 needles
            // with range 0..12.
            if (IsRemoveOutsideFormColumnsActive)
                RemoveOutsideFormColumnsAtBorderOfPattern(stateData, ref leftInsideMin, ref rightInsideMax);

            // First and last row are taken before any insertion; their RowIndex values later limit
            // the outside-form fill to every row between them, inclusive.
            var firstRow = stateData.Rows.First();
            var lastRow = stateData.Rows.Last();

			// Determine whether new inside shape is visible
			var insideShapeSpans = firstRow.GetInsideShapeSpans();
            // Searches forward from the first row, via GetNextRow, for the first row that has
            // inside-shape spans; its spans give the current inside extent.
            while (insideShapeSpans.Count == 0)
            {
                var nextRow = firstRow;
                do
                {
                    nextRow = stateData.GetNextRow(nextRow);
                    if (nextRow != null)
                        insideShapeSpans = nextRow.GetInsideShapeSpans();
                } while (insideShapeSpans.Count == 0 && nextRow != null);
            }
            // Start of the first span and inclusive end of the last one. Example: spans (start 5,
            // count 3) and (start 12, count 4) give 5 and 12 + 4 - 1 = 15.
            var startInsideShape = insideShapeSpans.First().Start;
            var endInsideShape = insideShapeSpans.Last().Start + insideShapeSpans.Last().Count - 1;

            // Exceeds right?
            if (endInsideShape + newDoublingExceedsRight > rightInsideMax)
            {
                int insertIndex = stateData.NrOfNeedles - 1;
                // Example: end 15, new exceed 4, rightInsideMax 16: 15 + 4 = 19 > 16, so 15 - 16 +
                // 4 = 3 columns are added after the last needle.
                InsertedColumnsOfRightSide = endInsideShape - rightInsideMax + newDoublingExceedsRight;
                // Needle data is not copied into the new columns; the following SetRowsToOutside
                // call fills them from insertIndex + 1, the old needle count, onward.
                stateData.InsertNeedles(insertIndex, InsertedColumnsOfRightSide, insertAfter: true, copyNeedleData: false);
                SetRowsToOutside(stateData, 0, 0, insertIndex + 1, InsertedColumnsOfRightSide, firstRow.RowIndex, lastRow.RowIndex);
            }

            // Exceeds left?
            if (startInsideShape - newDoublingExceedsLeft < leftInsideMin)
            {
                int insertIndex = 0;
                // Example: leftInsideMin 0, start 2, new exceed 5: 2 - 5 = -3 < 0, so 0 - 2 + 5 =
                // 3 columns are inserted at index 0 and filled as outside form.
                InsertedColumnsOfLeftSide = leftInsideMin - startInsideShape + newDoublingExceedsLeft;
                stateData.InsertNeedles(insertIndex, InsertedColumnsOfLeftSide, insertAfter: false, copyNeedleData: false);
                SetRowsToOutside(stateData, insertIndex, InsertedColumnsOfLeftSide, 0, 0, firstRow.RowIndex, lastRow.RowIndex);
            }
        }

        /// <summary>
        /// Trims outside-form columns at both borders of a single-pattern state without inserting
        /// any; the adjusted bounds are not used further.
        /// </summary>
        private static void RemovesLeftAndRightOutsideFormColumns(ISinglePatternStateDataBase spState)
        {
            var (leftInsideMin, rightInsideMax) = GetMaxInsideShapeWidthOfPattern(spState);
            RemoveOutsideFormColumnsAtBorderOfPattern(spState, ref leftInsideMin, ref rightInsideMax);
        }

        /// <summary>
        /// For each row, scans from the left and from the right for the first inside needle and
        /// keeps the smallest left and largest right index over all rows. A scan breaks only when
        /// it improves the bound; otherwise it runs on through the row.
        /// </summary>
        private static (int leftInsideMin, int rightInsideMax) GetMaxInsideShapeWidthOfPattern(IStateDataBase stateData)
        {
            // Bounds start inverted, left at the last needle and right at 0, so any inside needle
            // found can only move them outward.
            var leftInsideMin = stateData.NrOfNeedles - 1;
            var rightInsideMax = 0;
            var foundAny = false;
            foreach (var rowData in stateData.Rows)
            {
                var frontAction = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var trans = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                // ReSharper disable once ForCanBeConvertedToForeach
                for (var i = 0; i < stateData.NrOfNeedles; i++) // Kann Nadelmenge extrem hoch sein, deshalb der Optimierung Wegen manueller Schleifendurchlauf
                {
                    // A needle counts as inside when its front action or its transparency differs
                    // from OutsideForm; only needles where both are OutsideForm are outside.
                    if (frontAction[i] != NeedleActionId.OutsideForm /* other version: FloatRear, the outside fill */ || trans[i] != NeedleTransparency.OutsideForm)
                    {
                        if (i < leftInsideMin)
                        {
                            leftInsideMin = i;
                            foundAny = true;
                            break; // Inner optimization
                        }
                    }
                }
                for (var i = stateData.NrOfNeedles - 1; i >= 0; i--) // dto.
                {
                    if (frontAction[i] != NeedleActionId.OutsideForm /* other version: FloatRear, the outside fill */ || trans[i] != NeedleTransparency.OutsideForm)
                    {
                        if (i > rightInsideMax)
                        {
                            rightInsideMax = i;
                            foundAny = true;
                            break; // Inner optimization
                        }
                    }
                }
            }
            // foundAny is set only when a bound moves, so (-1, -1) signals that no row gave an
            // inside needle.
            return foundAny ? (leftInsideMin, rightInsideMax) : (-1, -1);
        }

        /// <summary>
        /// Removes columns right of rightInsideMax first, so the left indices stay valid, then
        /// columns left of leftInsideMin, and updates both ref bounds to the new layout.
        /// </summary>
        private static void RemoveOutsideFormColumnsAtBorderOfPattern(IStateDataBase stateData, ref int leftInsideMin, ref int rightInsideMax)
        {
            int startIndex;
            int removeCount;
            if (rightInsideMax < stateData.NrOfNeedles - 1)
            {
                startIndex = rightInsideMax + 1;
                removeCount = stateData.NrOfNeedles - rightInsideMax - 1;
                stateData.RemoveNeedles(startIndex, removeCount, false);
                // After removing the right border columns, the last remaining needle is the inside
                // maximum.
                rightInsideMax = stateData.NrOfNeedles - 1;
            }
            if (leftInsideMin > 0)
            {
                startIndex = 0;
                removeCount = leftInsideMin;
                stateData.RemoveNeedles(startIndex, removeCount);
                leftInsideMin = 0;
                // Removing removeCount columns at the left shifts every remaining index down by
                // that count.
                rightInsideMax = rightInsideMax - removeCount;
            }
        }

        /// <summary>
        /// Only the first row's state type chooses the branch, and the choice applies to all rows.
        /// Design states get OutsideForm transparency, empty color indices and both needle actions
        /// set to null; other states get OutsideForm in both needle actions.
        /// </summary>
        private void SetToOutside(IRowData[] insertedRows)
        {
            if (insertedRows.FirstOrDefault()?.State is IDesignStateData)
            {
                foreach (var row in insertedRows)
                {
                    var transp = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var ci = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var ciTrans = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                    // Each array is filled over its full length, so every needle of the inserted
                    // row becomes outside form.
                    transp.Fill(0, transp.Length, NeedleTransparency.OutsideForm);
                    ci.Fill(0, ci.Length, Key16.Empty);
                    ciTrans.Fill(0, ciTrans.Length, Key16.Empty);

                    row.Set(NeedleDataKind.Transparency, transp);
                    row.Set(NeedleDataKind.NeedleActionFront, null);
                    row.Set(NeedleDataKind.NeedleActionRear, null);
                    row.Set(NeedleDataKind.ColorIndexFront, ci);
                    row.Set(NeedleDataKind.ColorIndexRear, ciTrans);
                }
            }
            else
            {
                foreach (var row in insertedRows)
                {
                    var front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var back = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    front.Fill(0, front.Length, NeedleActionId.OutsideForm);
                    back.Fill(0, back.Length, NeedleActionId.OutsideForm);

                    row.Set(NeedleDataKind.NeedleActionFront, front);
                    row.Set(NeedleDataKind.NeedleActionRear, back);
                }
            }
        }

        /// <summary>
        /// Marks two column ranges as outside form in every row whose RowIndex lies between
        /// startRowIndex and endRowIndex inclusive; a count of 0 skips that range. Design states
        /// only get transparency changed; other states get both needle actions, both color indices,
        /// symbol and KeKey reset.
        /// </summary>
        private static void SetRowsToOutside(IStateDataBase stateData, int startLeft, int countLeft, int startRight, int countRight, int startRowIndex, int endRowIndex)
        {
            foreach (var row in stateData.Rows.Where(entry => startRowIndex <= entry.RowIndex && entry.RowIndex <= endRowIndex))
            {
                if (stateData is IDesignStateData)
                {
                    var transp = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    if (countLeft > 0)
                        transp.Fill(startLeft, countLeft, NeedleTransparency.OutsideForm);
                    if (countRight > 0)
                        transp.Fill(startRight, countRight, NeedleTransparency.OutsideForm);
                    // Data is changed on writeable copies and only takes effect once stored back
                    // with Set.
                    row.Set(NeedleDataKind.Transparency, transp);
                }
                else
                {
                    var front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var back = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var ci = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var ciTrans = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    var flowers = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    var ke = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();

                    if (countLeft > 0)
                    {
                        front.Fill(startLeft, countLeft, NeedleActionId.OutsideForm);
                        back.Fill(startLeft, countLeft, NeedleActionId.OutsideForm);
                        ci.Fill(startLeft, countLeft, Key16.Empty);
                        ciTrans.Fill(startLeft, countLeft, Key16.Empty);
                        flowers.Fill(startLeft, countLeft, SymbolId.None);
                        ke.Fill(startLeft, countLeft, KeKey16.Empty);
                    }

                    if (countRight > 0)
                    {
                        front.Fill(startRight, countRight, NeedleActionId.OutsideForm);
                        back.Fill(startRight, countRight, NeedleActionId.OutsideForm);
                        ci.Fill(startRight, countRight, Key16.Empty);
                        ciTrans.Fill(startRight, countRight, Key16.Empty);
                        flowers.Fill(startRight, countRight, SymbolId.None);
                        ke.Fill(startRight, countRight, KeKey16.Empty);
                    }

                    row.Set(NeedleDataKind.NeedleActionFront, front);
                    row.Set(NeedleDataKind.NeedleActionRear, back);
                    row.Set(NeedleDataKind.ColorIndexFront, ci);
                    row.Set(NeedleDataKind.ColorIndexRear, ciTrans);
                    row.Set(NeedleDataKind.SymbolId, flowers);
                    row.Set(NeedleDataKind.KeKey, ke);
                }
            }
        }

        /// <summary>
        /// Stores null for both color index kinds on every inserted row.
        /// </summary>
        private void SetToDefaultColor(IRowData[] insertedRows)
        {
            foreach (var row in insertedRows) {
                row.Set(NeedleDataKind.ColorIndexFront, null);
                row.Set(NeedleDataKind.ColorIndexRear, null);
            }
        }

        /// <summary>
        /// Sets Float on front and rear at odd needle positions only; even positions keep their
        /// action. Example: a row of length 6 gets floats at 1, 3 and 5.
        /// </summary>
        private void SetFloatFor1x1(IRowData[] insertedRows)
        {
            foreach (var row in insertedRows) {
                var front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var back = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                for (var pos = 0; pos < front.Length; ++pos) {
                    if (pos % 2 != 0) {
                        front[pos] = NeedleActionId.Float;
                        back[pos] = NeedleActionId.Float;
                    }
                }

                row.Set(NeedleDataKind.NeedleActionFront, front);
                row.Set(NeedleDataKind.NeedleActionRear, back);
            }
        }

        /// <summary>
        /// Returns an empty list for a null row or a row without inside spans. When
        /// spansFirstRowOfPattern is not null, all raw spans are appended to it.
        /// </summary>
        private static List<PhxSpan<int>> GetInsideSpan(IRowData row, ref List<PhxSpan<int>>? spansFirstRowOfPattern)
        {
            if (row != null)
            {
                var spans = row.GetInsideShapeSpans();
                if (spans.Count > 0)
                {
                    spansFirstRowOfPattern?.AddRange(spans);
                    List<PhxSpan<int>> spansInsideForm;
                    // Several spans stay separate only for a single pattern with at least two
                    // pending forms; otherwise they merge into one span from the first start to
                    // the last end. Example: (2, 3) and (10, 4) give start 2 with count 10 + 4 - 2
                    // = 12.
                    if (spans.Count >= 2)
                    {
                        if (row.State is ISinglePatternStateDataBase { SinglePattern.PendingForms.Count: >= 2 })
                            spansInsideForm = new List<PhxSpan<int>>(spans);
                        else {
                            var entryFirst = spans[0];
                            if (spans.Count > 1) {
                                var spanLast = spans.Last();
                                entryFirst.Count = spanLast.Start + spanLast.Count - entryFirst.Start;
                            }
                            spansInsideForm = new List<PhxSpan<int>> { entryFirst };
                        }
                    }
                    else
                        spansInsideForm = new List<PhxSpan<int>> { spans[0] };
                    return spansInsideForm;
                }
            }

            return new List<PhxSpan<int>>();
        }

        /// <summary>
        /// Builds the mask of needle data kinds that InsertTo copies in WriteKeToState: actions on
        /// both beds, symbol, KeKey, further kinds from the numeric constant, and both color
        /// indices.
        /// </summary>
        private static NeedleDataKind GetMaskForNeedleData(PatternProjectKind projectKind)
        {
            var needleDataMask =
                NeedleDataKind.NeedleActionFront
                | NeedleDataKind.NeedleActionRear
                | NeedleDataKind.SymbolId
                | NeedleDataKind.KeKey
                | (NeedleDataKind)0xFC0;

            if (true /* other version: projectKind != PatternProjectKind.TechnicalDesign */)
            {
                needleDataMask |= NeedleDataKind.ColorIndexFront;
                needleDataMask |= NeedleDataKind.ColorIndexRear;
            }

            return needleDataMask;
        }

        private static ControlDataKind[] GetMaskForControlData()
        {
            // Every ControlDataKind value is listed, so all control data is copied.
            return (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
        }

        /// <summary>
        /// Returns the rows for a dropped inner module as design rows
        /// </summary>
        private IReadOnlyList<IRowData> GetDesignRowsFromStart(IRegionizedModuleData startRegionizedModuleData, IEnumerable<ControlDataRange> insertRowRanges, bool isForDesignPattern)
        {
            // With no first source row there is nothing to insert, so an empty list comes back.
            var startRowData = GetFirstInsertRowOfSource(startRegionizedModuleData, isForDesignPattern);
            if (startRowData == null)
                return new List<IRowData>();
            // The last usable row is the last row of the source, or the end row of the first KE
            // tile when the module has one.
            int lastRowIndex = startRegionizedModuleData.StateData.NrOfRows - 1;
            var keTileItem = GetKeTileItem(startRegionizedModuleData as IModuleData);
            if (keTileItem != null)
                lastRowIndex = startRegionizedModuleData.StateData.GetRowByUid(keTileItem.EndPositionId.Y).RowIndex;

            // Allowed rows are design rows that are not search, attribute or repeat rows and lie
            // between the first insert row and the last usable row.
            HashSet<int> rowIndexs = startRegionizedModuleData.StateData.DesignRows.Where(a => !a.IsSearchRow() && !a.IsAttributeRow() && !a.IsRepeatRow() && a.RowIndex >= startRowData.RowIndex
                                                                                    && a.RowIndex <= lastRowIndex).Select(a => a.RowIndex).ToHashSet();

            var designRows = new List<IRowData>();
            // Output follows the order of insertRowRanges with inclusive bounds; indices outside
            // the allowed set are skipped, and overlapping ranges add a row again.
            foreach (var dataRowRange in insertRowRanges)
            {
                for (int rowindex = dataRowRange.FromRow; rowindex <= dataRowRange.ToRow; ++rowindex)
                {
                    if (!rowIndexs.Contains(rowindex)) continue;
                    designRows.Add(startRegionizedModuleData.StateData.GetRowByIndex(rowindex));
                }
            }
            return designRows;
        }

        /// <summary>
        /// Returns null without a module; otherwise computes the UI frames of the KE tiles for the
        /// module and takes the first tile, if any.
        /// </summary>
        private static IKeTileItem? GetKeTileItem(IModuleData moduleData)
        {
            if (moduleData != null)
            {
                var keTiles=DependencyInjectionFactory.GetInstance<IKeTiles>();
                keTiles.CalculateUiFrames(moduleData);
                return keTiles.AllKeTiles.FirstOrDefault();
            }
            return null;
        }

        private static IRowData GetFirstInsertRowOfSource(IRegionizedModuleData startRegionizedModuleData, bool isForDesignPattern)
        {
            if (isForDesignPattern)
            {
                // For a design pattern, finds the last design row whose front color indices
                // contain either of two fixed keys.
                var lastEntryWithThreading = startRegionizedModuleData.StateData.DesignRows.LastOrDefault(a => a.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Any(__ =>
                    __.Key == 207 || __.Key == 210));
                if (lastEntryWithThreading != null)
                {
                    // The first design row after that row is returned, or null when none follows;
                    // the KE tile and first-design-row fallbacks are not tried then.
                    return startRegionizedModuleData.StateData.DesignRows.FirstOrDefault(row => row.RowIndex > lastEntryWithThreading.RowIndex);
                }
            }
            var keTileItem = GetKeTileItem(startRegionizedModuleData as IModuleData);
            if (keTileItem != null)
            {
                // The start row comes from the Y uid of the tile's start position; from there the
                // first row at or after it that is not a search, repeat or attribute row is taken.
                var firstRowofKeTile = startRegionizedModuleData.StateData.GetRowByUid(keTileItem.StartPositionId.Y);
                if (firstRowofKeTile != null)
                {
                    var firstRowDataOfStart = startRegionizedModuleData.StateData.Rows.FirstOrDefault(a => !a.IsSearchRow() && !a.IsRepeatRow() && !a.IsAttributeRow() && a.RowIndex >= firstRowofKeTile.RowIndex);
                    if (firstRowDataOfStart != null)
                        return firstRowDataOfStart;
                }
            }
            // Falls back to the first design row, or null for a source without design rows.
            return startRegionizedModuleData.StateData.DesignRows.FirstOrDefault();
        }

        /// <summary>
        /// For each start span, copies each source row to consecutive target rows from
        /// startRowIndex on, once per repeat range with a positive insert count. Control data is
        /// copied once per row and span, with forced writing, at its first such range; a row with
        /// no such range gets none.
        /// </summary>
        private void WriteKeToState(IStateDataBase stateData, int startRowIndex,
            IRegionizedModuleData startRegionizedModule, List<PhxSpan<int>> startSpans, short startHorizontalMoveOffset,
            IRowData[] rowsOfStart)
        {
            var needleDataMask = GetMaskForNeedleData(stateData.PatternProject.ProjectKind);
            // The control kinds go into a set; it is turned into an array for every
            // InsertControlDataTo call.
            var controlDataMask = new HashSet<ControlDataKind>(GetMaskForControlData());
            foreach(var startSpan in startSpans)
            {
                var ke = DependencyInjectionFactory.GetInstance<IKEInsert>();
                var pos1 = new Position<int>(0, 0);
                var pos2 = new Position<int>(0, 0);
                // The ranges are materialized once per span, so the same list is reused for every
                // source row.
                var rowRangeInfos = ComputeRepeatRowRanges(startRegionizedModule, stateData, startSpan, startHorizontalMoveOffset).ToList();
                // The target row counter restarts for each span, so every span writes into the
                // same target rows.
                var curRow = startRowIndex;
                foreach (var row in rowsOfStart)
                {
                    // Rows carrying CDCYCLE metadata must not copy the module cycle start; the
                    // mask is reset for every row so the choice never carries over.
                    // other version: if (row.MetaData.GetCustomMetaData("CDCYCLE") is BlockInsertCycleMetaData)
                    // other version:     controlDataMask.Remove(ControlDataKind.ModuleCycleStart);
                    // other version: else
                    // other version:     controlDataMask.Add(ControlDataKind.ModuleCycleStart);
                    var cycleJump = false;
                    foreach (var rowInfo in rowRangeInfos)
                    {
                        if (rowInfo.CountInsert <= 0)
                            continue;

                        // pos1 addresses the source row at its own index and range column; pos2
                        // the target row and pattern column. Both objects are reused and
                        // overwritten before each call.
                        pos1.X = rowInfo.FromPosKe;
                        pos1.Y = row.RowIndex;
                        pos2.X = rowInfo.ToPosPattern;
                        pos2.Y = curRow;
                        ke.InsertTo(startRegionizedModule.StateData, stateData, pos1, pos2, rowInfo.Length, rowInfo.CountInsert,
                            needleDataMask);
                        if (!cycleJump)
                        {
                            ke.InsertControlDataTo(startRegionizedModule.StateData, stateData, row.RowIndex, curRow, controlDataMask.ToArray(), isForceWriting: true);
                            cycleJump = true;
                        }
                    }

                    ++curRow;
                }
            }

            // CDCYCLE metadata is removed from the source rows only after all spans have been
            // written.
            foreach (var row in rowsOfStart)
            {
                row.MetaData.RemoveCustomMetaData("CDCYCLE");
            }
        }
    }
}
