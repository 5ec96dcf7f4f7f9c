/*
 * Builds the doubling layers of a fair-isle pattern: ranges of pattern rows are checked, doubling
 * rows are inserted and recorded, and the resulting module states are masked and inserted back
 * into the pattern. HandleRangeOfPattern handles one range and copies the rows the insert calls
 * put into the shared insertedRows list onto the range's inserted-row lists.
 * MaskNotUsedPositionsInState later uses those lists to decide which rows stay visible.
 * InsertLayerRangesToPattern walks left/right range pairs and masks and inserts each entry's
 * state, while MergeLayerRangesAndInsertToPattern pairs ranges of two layer lists by start
 * position before merging and inserting them. The is1X1 flag is set in HandleRangeOfPattern and
 * read in InsertLayerRangesToPattern, where it doubles the cover widths used for masking.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        #region Doubling

        /// <summary>
        /// Handles each left/right range pair in two passes, first the entry from GetLowerEntry and
        /// then the one from GetUpperEntry. Each entry's module state is masked to its needle range
        /// and inserted into the pattern between the border rows the pair supplies. Additional
        /// widening rows are inserted once, only after every pair has been handled.
        /// </summary>
        private void InsertLayerRangesToPattern(List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRight)
        {
            foreach (var item in listRangeInfoOfPatternLeftAndRight)
            {
                // Two passes per pair: withLowerEntry is false on the first and true on the
                // second. It is also passed to the border and insert-row lookups, so they pick
                // rows that match the current pass.
                var loop = 2;
                var withLowerEntry = false;
                while (loop > 0)
                {
                    // With withLowerEntry false this calls GetLowerEntry, and with it true
                    // GetUpperEntry. A failed lookup or a missing range or module state skips the
                    // pass but still moves on to the next one.
                    if (!((withLowerEntry)
                        ? item.GetUpperEntry(out var singleRangeInfo, out Data.PatternData.KnittingElements.IModuleData moduleData, out Data.PatternData.KnittingElements.IModuleData moduleDataKnit)
                        : item.GetLowerEntry(out singleRangeInfo, out moduleData, out moduleDataKnit))
                        || singleRangeInfo == null
                        || moduleData == null)
                    {
                        withLowerEntry = true;
                        loop--;
                        continue;
                    }

                    // A side without range info gets cover width 0, so its masking window is not
                    // widened.
                    var coverWidthLeft = item?.rangeInfoOfPatternLeft?.GetSumCoverWidth() ?? 0;
                    var coverWidthRight = item?.rangeInfoOfPatternRight?.GetSumCoverWidth() ?? 0;

                    var isLeftWidening = item?.rangeInfoOfPatternLeft?.isWidening ?? false;
                    var isRightWidening = item?.rangeInfoOfPatternRight?.isWidening ?? false;

                    // In 1x1 mode the summed cover width is doubled; for example, a cover width of
                    // 3 widens the window by 6 needles.
                    if (is1X1)
                    {
                        coverWidthLeft *= 2;
                        coverWidthRight *= 2;
                    }

                    // The needle window is inclusive: startPos 10 with spanCount 4 gives left 10
                    // and right 13.
                    var left = singleRangeInfo?.startPos ?? 0;
                    var spanCount = singleRangeInfo?.spanCount ?? 0;
                    var right = left + spanCount - 1;

                    // Masking uses the entry's insertedRowInfos, so rows of the state not listed
                    // there become fully transparent before the state is inserted.
                    MaskNotUsedPositionsInState(moduleData.StateData, left, right, isLeftWidening, coverWidthLeft, isRightWidening, coverWidthRight, singleRangeInfo.insertedRowInfos);

                    // The border rows depend on the pass and on whether the range is double
                    // jersey. The state is inserted with offset 0.
                    item.GetLowerAndUpperBorder(withLowerEntry, singleRangeInfo.isDoubleJersey, out var rowDataLow, out var rowDataUpper);
                    InsertKnittingElement(moduleData, GetPatternState(), rowDataLow, rowDataUpper, 0);

                    // A separate knit module state, when present, is masked against
                    // insertedRowInfosKnit instead. It is inserted through the overload that also
                    // takes the knit row list and the range's kwLayer.
                    if (moduleDataKnit != null)
                    {
                        MaskNotUsedPositionsInState(moduleDataKnit.StateData, left, right, isLeftWidening, coverWidthLeft, isRightWidening, coverWidthRight, singleRangeInfo.insertedRowInfosKnit);

                        // GetInsertRow overwrites rowDataLow and rowDataUpper with the knit
                        // borders. When it yields no knit row, nothing is inserted for the knit
                        // state, although its masking has already been written.
                        item.GetInsertRow(withLowerEntry, singleRangeInfo.isDoubleJersey, out var rowKnit, out rowDataLow, out rowDataUpper);

                        if (rowKnit != null)
                        {
                            InsertKnittingElement(moduleDataKnit, singleRangeInfo.insertedRowInfosKnit, GetPatternState(), rowKnit, rowDataLow, rowDataUpper, 0, singleRangeInfo.kwLayer);
                        }
                    }
                    // Reached only after a successful pass; together with the skip branch, this
                    // limits every pair to exactly two passes.
                    withLowerEntry = true;
                    loop--;
                }
            }
            InsertAdditionalWideningRows(listRangeInfoOfPatternLeftAndRight);
        }

        /// <summary>
        /// Rewrites the transparency of every row in the state and fills empty needle actions with
        /// Tuck for needles kept inside the form. The window runs from left to right and is
        /// extended by coverWidthLeft or coverWidthRight only on a widening side. When
        /// listInsertRowInfo is given, only rows whose row object appears in it are handled needle
        /// by needle, and all other rows are blanked.
        /// </summary>
        private void MaskNotUsedPositionsInState(Data.PatternData.State.IModuleStateData state, int left, int right, bool isLeftWidening, int coverWidthLeft, bool isRightWidening, int coverWidthRight, List<InsertRowInfo> listInsertRowInfo = null)
        {
            foreach (var row in state.Rows)
            {
                // Each needle-data kind is opened as a writeable copy with direct array access.
                // The arrays are written in place and must be closed before the copy is set back
                // on the row.
                var getTransparency = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                var needleTransparenciesRw = getTransparency.GetWriteable();
                var needleTransparencies = needleTransparenciesRw.OpenDirectData();

                var getActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var needleActionFronts = getActionFront.OpenDirectData();

                var getActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                var needleActionRears = getActionRear.OpenDirectData();

                // A row is masked entirely when a list of inserted rows is given and this row is
                // not among them; every needle of such a row is set to FullyTransparent and its needle actions
                // stay untouched.
                if (listInsertRowInfo != null && listInsertRowInfo.FirstOrDefault(r => r.rowInPattern == row) == null)
                {
                    for (int n = 0; n < state.NrOfNeedles; n++)
                    {
                        needleTransparencies[n] = NeedleTransparency.FullyTransparent;
                    }
                    needleTransparenciesRw.CloseDirectData(true); // because we opened the transparency data above we have to close it again

                    row.Set(NeedleDataKind.Transparency, needleTransparenciesRw);

                    continue;
                }

                // Inside the window, the KeKey tiles decide whether a needle stays inside the
                // form; an empty key leaves it fully transparent.
                row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keTiles);

                // Example: left 10 and right 13, with coverWidthLeft 3 on a widening left side and
                // no right widening, gives the window 7..13.
                int l = left;
                int r = right;

                if (isLeftWidening)
                {
                    l -= coverWidthLeft;
                }
                if (isRightWidening)
                {
                    r += coverWidthRight;
                }

                // Every needle of the row is rewritten, so no earlier transparency value survives.
                for (int n = 0; n < state.NrOfNeedles; n++)
                {
                    if (n >= l && n <= r)
                    {
                        // Inside the window, a needle with a KeKey stays inside the form and gets
                        // Tuck on front and rear wherever IsEmptyOrNANot reports true. A needle
                        // without a key becomes fully transparent and its actions are left as they
                        // are.
                        if (KeKey16.Empty.Key != keTiles[n].Key)
                        {
                            needleTransparencies[n] = NeedleTransparency.InsideForm;
                            if (NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionFronts[n]))
                            {
                                needleActionFronts[n] = NeedleActionId.Tuck;
                            }
                            if (NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionRears[n]))
                            {
                                needleActionRears[n] = NeedleActionId.Tuck;
                            }
                        }
                        else
                        {
                            needleTransparencies[n] = NeedleTransparency.FullyTransparent;
                        }
                    }
                    else
                    {
                        // Outside the window only the front action is checked: a front Stitch
                        // keeps the needle inside the form, and anything else, including a rear
                        // stitch, is made fully transparent.
                        if (NeedleActionId.Stitch == needleActionFronts[n])   //Workaround because of "continue present yarns"
                        {
                            needleTransparencies[n] = NeedleTransparency.InsideForm;
                        }
                        else
                        {
                            needleTransparencies[n] = NeedleTransparency.FullyTransparent;
                        }
                    }
                }

                needleTransparenciesRw.CloseDirectData(true); // because we opened the transparency data above we have to close it again
                row.Set(NeedleDataKind.Transparency, needleTransparenciesRw);

                // The front and rear action copies are written back after the transparency,
                // whether or not any needle was changed to Tuck.
                getActionFront.CloseDirectData(true);
                row.Set(NeedleDataKind.NeedleActionFront, getActionFront);

                getActionRear.CloseDirectData(true);
                row.Set(NeedleDataKind.NeedleActionRear, getActionRear);
            }
        }

        /// <summary>
        /// Copies non-zero form-piece separation values from one source row into each destination
        /// row, leaving destination needles whose source value is 0 unchanged. The source buffer is
        /// indexed by the destination's length, so it must be at least as long as each destination
        /// buffer.
        /// </summary>
        private void CopyFormPieceNumber(IRowData[] destRowDatas, IRowData srcRowData)
        {
            srcRowData.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).TryGetInternalBuffer(out var srcFormPieceFlags);

            foreach (var destRowData in destRowDatas)
            {
                var srcFormPieceFlagsRw = destRowData.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();

                for (int i = 0; i < srcFormPieceFlagsRw.Length; i++)
                {
                    if (srcFormPieceFlags[i] != 0)
                    {
                        srcFormPieceFlagsRw[i] = srcFormPieceFlags[i];
                    }
                }
                // The writeable copy is set back on a row only when it reports a modification.
                if (srcFormPieceFlagsRw.IsModified)
                {
                    destRowData.Set(NeedleDataKind.FormPieceSeparation, srcFormPieceFlagsRw);
                }
            }
        }

        /// <summary>
        /// Checks one pattern range, inserts its doubling rows and records them on the range, in
        /// insertedRowInfos or, for a knitting insert range, in insertedRowInfosKnit. Checks,
        /// racking and needle shifting run only for non-knitting ranges, and empty rows are removed
        /// from the filled list at the end. Returns the accumulated error of the first failing
        /// check, otherwise ESuccess.
        /// </summary>
        private EWorkError HandleRangeOfPattern(RangeInfoOfPattern infoOfRange, IMachineData machineData, bool isInsertKnittingRange)
        {
            // The region kind comes from the first shape border option, so the range needs at
            // least one; First throws on an empty sequence.
            var moduleRegionKind = infoOfRange.shapeBorderOptions.First().formModuleKey.ModuleRegionKind;
            // This method only ever sets is1X1 to true; any other region kind leaves the current
            // value unchanged.
            if (moduleRegionKind == ModuleRegionKind.Region1x1L1Left || moduleRegionKind == ModuleRegionKind.Region1x1L1Right /* R128x1OddRows, R64x1OddRows: other version, 1x1 regions */)
            {
                is1X1 = true;
            }

            // Each result is combined into errorState with bitwise OR, and processing stops as
            // soon as the combined value is neither ESuccess nor EIgnore. Border options and the
            // knitting element are checked together, before racking and then KeKey tiles.
            if (!isInsertKnittingRange)
            {
                var errorState = CheckBorderOptions(infoOfRange);
                errorState |= CheckKnittingElement(infoOfRange, machineData, moduleRegionKind);
                if (EWorkError.ESuccess != errorState && EWorkError.EIgnore != errorState)
                {
                    return errorState;
                }

                errorState |= CheckRacking(infoOfRange, machineData);
                if (EWorkError.ESuccess != errorState && EWorkError.EIgnore != errorState)
                {
                    return errorState;
                }

                errorState |= CheckKeTile(infoOfRange);
                if (EWorkError.ESuccess != errorState && EWorkError.EIgnore != errorState)
                {
                    return errorState;
                }
            }

            // insertedRows is an instance list read after the doubling insert calls below.
            // Clearing it first keeps rows of an earlier range out of this one.
            infoOfRange.rackingOfFollowUpRows.Clear();
            insertedRows.Clear();

            // The double-jersey insert is not given the knitting-range flag.
            if (isDoubleJersey)
            {
                InsertDoublingDj(infoOfRange);
            }
            else
            {
                InsertDoubling(infoOfRange, isInsertKnittingRange);
            }
            if (insertedRows.Any())
            {
                if (isInsertKnittingRange)
                {
                    infoOfRange.insertedRowInfosKnit.AddRange(insertedRows);
                }
                else
                {
                    infoOfRange.insertedRowInfos.AddRange(insertedRows);
                }
            }

            // Racking for inserted rows is set only for non-knitting ranges, and only after the
            // inserted rows have been recorded on the range.
            if (!isInsertKnittingRange)
            {
                SetRackingForInsertedRows(infoOfRange);
            }

            // we have to shift the needle data, otherwise it doesn't work later on for jacquard-controlled rows
            if (!GetPatternState().IsStateKw && !isInsertKnittingRange)
            {
                ShiftNeedleData(infoOfRange);
            }

            // Empty rows are removed from the same list the inserted rows were just appended to.
            if (isInsertKnittingRange)
            {
                RemoveEmptyRows(infoOfRange.insertedRowInfosKnit);
            }
            else
            {
                RemoveEmptyRows(infoOfRange.insertedRowInfos);
            }

            // Reaching this point always reports ESuccess; results of the insert and follow-up
            // steps are not checked here.
            return EWorkError.ESuccess;
        }

        /// <summary>
        /// In Kw state, returns the last row with the highest RowIndex among the destination states
        /// of all sides not flagged as upper entries, across both lists and both sides. Outside Kw
        /// state, or when no such state has rows, it returns null. On equal RowIndex the row found
        /// first is kept.
        /// </summary>
        private IRowData GetLastRowLowerEntry(List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRight0, List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRight1)
        {
            IRowData? rowData = null;

            if (!GetPatternState().IsStateKw)
            {
                return null;
            }

            foreach (var item in listRangeInfoOfPatternLeftAndRight0)
            {
                // Only sides whose upper-entry flag is false are considered, and states without
                // rows are skipped.
                if (item.rangeInfoOfPatternLeftIsUpperEntry is false)
                {
                    if (item.destinationStateLeft?.StateData is { } stateDataLeft1)
                    {
                        if (stateDataLeft1.NrOfRows > 0)
                        {
                            var rowDataLeft = stateDataLeft1.LastRow;

                            if (rowData == null)
                            {
                                rowData = rowDataLeft;
                            }
                            else if (rowDataLeft is { } x && rowData.RowIndex < x.RowIndex)
                            {
                                rowData = x;
                            }
                        }
                    }
                }
                if (item.rangeInfoOfPatternRightIsUpperEntry is false)
                {
                    if (item.destinationStateRight?.StateData is { } stateDataRight1)
                    {
                        if (stateDataRight1.NrOfRows > 0)
                        {
                            var rowDataRight1 = stateDataRight1.LastRow;

                            if (rowData == null)
                            {
                                rowData = rowDataRight1;
                            }
                            else if (rowDataRight1 is { } x && rowData.RowIndex < x.RowIndex)
                            {
                                rowData = x;
                            }
                        }
                    }
                }
            }
            // The second list is scanned the same way and continues from the row already found, so
            // the result covers both lists.
            foreach (var item1 in listRangeInfoOfPatternLeftAndRight1)
            {
                if (item1.rangeInfoOfPatternLeftIsUpperEntry is false)
                {
                    if (item1.destinationStateLeft?.StateData is { } stateDataLeft2)
                    {
                        if (stateDataLeft2.NrOfRows > 0)
                        {
                            var rowDataLeft = stateDataLeft2.LastRow;

                            if (rowData == null)
                            {
                                rowData = rowDataLeft;
                            }
                            else if (rowDataLeft is { } x && rowData.RowIndex < x.RowIndex)
                            {
                                rowData = x;
                            }
                        }
                    }
                }
                if (item1.rangeInfoOfPatternRightIsUpperEntry is false)
                {
                    if (item1.destinationStateRight?.StateData is { } stateDataRight1)
                    {
                        if (stateDataRight1.NrOfRows > 0)
                        {
                            var rowDataRight2 = stateDataRight1.LastRow;

                            if (rowData == null)
                            {
                                rowData = rowDataRight2;
                            }
                            else if (rowDataRight2 is { } x && rowData.RowIndex < x.RowIndex)
                            {
                                rowData = x;
                            }
                        }
                    }
                }
            }

            return rowData;
        }

        /// <summary>
        /// Pairs entries of two layer range lists and builds one combined left/right record per
        /// entry of the list with the higher maximum shapeIndex. It merges L0 with L1 on each side,
        /// then merges the two sides, and finally inserts all destination states into the pattern.
        /// </summary>
        private void MergeLayerRangesAndInsertToPattern(List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRight0, List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRight1)
        {
            var lastInfo = 0;
            // An empty list gets -1, so the other list wins the comparison; if both are empty,
            // last is -1 and no records are built.
            var lastInfoL0 = listRangeInfoOfPatternLeftAndRight0.Any() ? listRangeInfoOfPatternLeftAndRight0.Max(k => k.shapeIndex) : -1;
            var lastInfoL1 = listRangeInfoOfPatternLeftAndRight1.Any() ? listRangeInfoOfPatternLeftAndRight1.Max(k => k.shapeIndex) : -1;
            var last = Math.Max(lastInfoL0, lastInfoL1);

            List<RangeInfoOfPatternLeftAndRight>? listOfInfosL0 = null;
            List<RangeInfoOfPatternLeftAndRight>? listOfInfosL1 = null;
            // On equal maximum shapeIndex the first list is primary. When the second list is
            // primary, the assignments below swap back, so L0 fields always hold data from the
            // first parameter and L1 fields data from the second.
            var isL0withMoreEntries = lastInfoL0 >= lastInfoL1;

            if (isL0withMoreEntries)
            {
                listOfInfosL0 = listRangeInfoOfPatternLeftAndRight0.ToList();
                listOfInfosL1 = listRangeInfoOfPatternLeftAndRight1.ToList();
            }
            else
            {
                listOfInfosL0 = listRangeInfoOfPatternLeftAndRight1.ToList();
                listOfInfosL1 = listRangeInfoOfPatternLeftAndRight0.ToList();
            }

            var listRangeInfoAggregated = new List<RangeInfoOfPatternL0AndL1LeftAndRight>();

            // The loop runs from 0 to the largest shapeIndex but reads the primary list by
            // position, so it stops once the position passes the list's count. At most min(last +
            // 1, count) records are built.
            for (; lastInfo <= last; lastInfo++)
            {
                var rangeInfoOfPatternL0AndL1LeftAndRight = new RangeInfoOfPatternL0AndL1LeftAndRight();

                //check if there are still ranges
                if (lastInfo >= listOfInfosL0.Count)
                {
                    break;
                }

                var item = listOfInfosL0.ElementAt(lastInfo);

                if (item.rangeInfoOfPatternLeft != null)
                {
                    var startLeftA = item.rangeInfoOfPatternLeft.startPos;
                    var coverWidthLeft = item.rangeInfoOfPatternLeft.GetSumCoverWidth();
                    // A secondary entry matches when its left startPos lies within the primary's
                    // summed cover width, inclusive: startPos 20 with cover width 4 accepts 16 to
                    // 24. The first match wins, and when there is no match that layer's fields
                    // stay null.
                    var item1Left = listOfInfosL1.FirstOrDefault(k => k.rangeInfoOfPatternLeft != null && k.rangeInfoOfPatternLeft.startPos >= startLeftA - coverWidthLeft && k.rangeInfoOfPatternLeft.startPos <= startLeftA + coverWidthLeft);

                    rangeInfoOfPatternL0AndL1LeftAndRight.rangeInfoLeft = new RangeInfoOfPatternL0AndL1()
                    {
                        rangeInfoOfPatternL0 = isL0withMoreEntries ? item.rangeInfoOfPatternLeft : item1Left?.rangeInfoOfPatternLeft,
                        rangeInfoOfPatternL1 = isL0withMoreEntries ? item1Left?.rangeInfoOfPatternLeft : item.rangeInfoOfPatternLeft,
                        destinationStateL0 = isL0withMoreEntries ? item.destinationStateLeft : item1Left?.destinationStateLeft,
                        destinationStateL1 = isL0withMoreEntries ? item1Left?.destinationStateLeft : item.destinationStateLeft,
                        destinationStateKnitL0 = isL0withMoreEntries ? item.destinationStateKnitLeft : item1Left?.destinationStateKnitLeft,
                        destinationStateKnitL1 = isL0withMoreEntries ? item1Left?.destinationStateKnitLeft : item.destinationStateKnitLeft,
                    };
                }

                // The right side is matched separately in the same way, so one record can pair its
                // left and right sides with different secondary entries. A primary side without
                // range info leaves that side of the record unset.
                if (item.rangeInfoOfPatternRight != null)
                {
                    var startRightA = item.rangeInfoOfPatternRight.startPos;
                    var coverWidthRight = item.rangeInfoOfPatternRight.GetSumCoverWidth();
                    var item1Right = listOfInfosL1.FirstOrDefault(k => k.rangeInfoOfPatternRight != null && k.rangeInfoOfPatternRight.startPos >= startRightA - coverWidthRight && k.rangeInfoOfPatternRight.startPos <= startRightA + coverWidthRight);

                    rangeInfoOfPatternL0AndL1LeftAndRight.rangeInfoRight = new RangeInfoOfPatternL0AndL1()
                    {
                        rangeInfoOfPatternL0 = isL0withMoreEntries ? item.rangeInfoOfPatternRight : item1Right?.rangeInfoOfPatternRight,
                        rangeInfoOfPatternL1 = isL0withMoreEntries ? item1Right?.rangeInfoOfPatternRight : item.rangeInfoOfPatternRight,
                        destinationStateL0 = isL0withMoreEntries ? item.destinationStateRight : item1Right?.destinationStateRight,
                        destinationStateL1 = isL0withMoreEntries ? item1Right?.destinationStateRight : item.destinationStateRight,
                        destinationStateKnitL0 = isL0withMoreEntries ? item.destinationStateKnitRight : item1Right?.destinationStateKnitRight,
                        destinationStateKnitL1 = isL0withMoreEntries ? item1Right?.destinationStateKnitRight : item.destinationStateKnitRight,
                    };
                }

                listRangeInfoAggregated.Add(rangeInfoOfPatternL0AndL1LeftAndRight);
            }

            // Secondary entries that match no primary entry belong to no record. Each record
            // merges its left layers, then its right layers (either side may be null), then both
            // sides together, before any state is inserted.
            foreach (var item in listRangeInfoAggregated)
            {
                MergeLayerRangesL0AndL1(item.rangeInfoLeft);
                MergeLayerRangesL0AndL1(item.rangeInfoRight);
                MergeLayerRangesL0L1LeftAndL0L1Right(item);
            }

            InsertLeftAndRightDestinationStatesToPattern(listRangeInfoAggregated);
        }

        #endregion
    }
}
