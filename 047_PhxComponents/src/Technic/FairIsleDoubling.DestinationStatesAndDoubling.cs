/*
 * Merges the left and right layer ranges of a fair isle doubling into one destination state,
 * places that state into the pattern, and inserts doubling ranges by matching them against tiles.
 * MergeLayerRangesL0L1LeftAndL0L1Right fills each info's destinationMergedLeftAndRightState and
 * its row list. InsertLeftAndRightDestinationStatesToPattern reads that field later, so an info
 * whose field was never filled is skipped. InsertDoubling drives InsertRange once per range, and
 * InsertRange relies on GetTileAndRangeInfoOfTile to find the tile. The class-level fields ik,
 * errorList, actVerticalOffset and AllInsertedRows are shared by these calls.
 */
using Phx.Components.Business;
using Phx.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;

namespace Phx.Components.Technic
{
    using Phx.Components.Infrastructure;
    using Phx.Components.Technic.Messages;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        #region InsertLeftAndRightDestinationStatesToPattern

        #region InsertLeftAndRightDestinationStatesToPattern
        /// <summary>
        /// Places each merged left/right state into the pattern row just before its stepping row.
        /// It then handles the other ranges' spans on that row and inserts this info's knitting
        /// ranges.
        /// </summary>
        private void InsertLeftAndRightDestinationStatesToPattern(List<RangeInfoOfPatternL0AndL1LeftAndRight> listRangeInfoOfPatternL0AndL1LeftAndRight)
        {
            // A null list inserts nothing; an empty list runs no iterations.
            if (listRangeInfoOfPatternL0AndL1LeftAndRight == null)
            {
                return;
            }
            IRowData lastRow = null;
            // isFirst is cleared only after a merged state has been inserted, so the extra knit
            // row below is added at most once, ahead of the first insertion.
            bool isFirst = true;
            foreach (RangeInfoOfPatternL0AndL1LeftAndRight info in listRangeInfoOfPatternL0AndL1LeftAndRight)
            {
                // Only infos whose merged state was filled by MergeLayerRangesL0L1LeftAndL0L1Right
                // are placed; the rest are skipped.
                if (info.destinationMergedLeftAndRightState != null)
                {
                    IRowData steppingRow = info.GetSteppingRow();
                    lastRow = GetPatternState().GetPreviousRow(steppingRow);

                    if (isFirst && !lastRow.IsKnitRow)
                    {
                        // One row is inserted at lastRow's index; InsertRows returns the new rows,
                        // and its first entry becomes the target row. It is recorded in
                        // AllInsertedRows.
                        lastRow = GetPatternState().InsertRows(lastRow.RowIndex, 1, true, false, false)[0];
                        AllInsertedRows.Add(lastRow);
                    }
                    if (steppingRow != null)
                    {
                        IRowData rowTo = lastRow;
                        // The same row is passed as both start and end row, so the merged state is
                        // inserted starting at that single row.
                        InsertKnittingElement(info.destinationMergedLeftAndRightState, GetPatternState(), lastRow, rowTo, 0);
                        // Runs after the state is inserted, so the rear needle actions it opens
                        // belong to the row that now holds the merged state.
                        DistributeOtherFormParts(listRangeInfoOfPatternL0AndL1LeftAndRight, lastRow, info);
                        InsertKnittingRangesKw(info);

                        isFirst = false;
                    }

                }
            }
        }
        /// <summary>
        /// Opens the row's rear needle actions for direct access and chooses which other range
        /// infos' spans to visit. It then closes the data and stores it back on the row.
        /// </summary>
        private static void DistributeOtherFormParts(List<RangeInfoOfPatternL0AndL1LeftAndRight> listRangeInfoOfPatternL0AndL1LeftAndRight, IRowData row, RangeInfoOfPatternL0AndL1LeftAndRight info)
        {
            if (listRangeInfoOfPatternL0AndL1LeftAndRight == null || row == null || info == null)
            {
                return;
            }
            // A writeable copy of the rear needle actions is taken, and its raw array is opened so
            // it can be indexed directly.
            INeedleDataNeedleActionRearRw patternActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            NeedleActionId[] patternActionRearData = patternActionRear.OpenDirectData();

            RangeInfoOfPatternL0AndL1LeftAndRight[] rangeInfoOfPatternL0AndL1LeftAndRights = listRangeInfoOfPatternL0AndL1LeftAndRight.ToArray();
            int posInfo = 0;
            // Searches from the end and compares by reference, so a duplicate entry resolves to
            // its last position. If info is absent, posInfo stays 0.
            for (int j = rangeInfoOfPatternL0AndL1LeftAndRights.Length - 1; j >= 0; j--)
            {
                if (info == rangeInfoOfPatternL0AndL1LeftAndRights[j])
                {
                    posInfo = j;
                    break;
                }
            }

            for (int j = rangeInfoOfPatternL0AndL1LeftAndRights.Length - 1; j >= 0; j--)
            {
                if (posInfo != j)
                {
                    // If info sits at index 0, or is absent, every other entry is visited;
                    // otherwise only the entry just before it is. Example with three entries: info
                    // at 2 visits only 1; info at 0 visits 2 and 1. An absent info also visits 2
                    // and 1, because j == posInfo excludes 0.
                    if (0 >= posInfo || j == posInfo - 1)
                    {
                        if (rangeInfoOfPatternL0AndL1LeftAndRights[j].GetMaxSpan(out int start, out int length))
                        {
                            // k is bounded by the array length as well, so a span running past the
                            // row's needles is cut at the row end.
                            for (int k = start; k < start + length && k < patternActionRearData.Length; k++)
                            {
                                // other version: patternActionRearData[k] = NeedleActionId.C;
                            }
                        }
                    }
                }
            }

            // Direct access is closed before the writeable data is assigned back to the row with
            // Set.
            patternActionRear.CloseDirectData(true);
            row.Set(NeedleDataKind.NeedleActionRear, patternActionRear);

        }
        #endregion

        #endregion

        #region MergeLayerRangesL0L1LeftAndL0L1Right
        /// <summary>
        /// Merges the left and right layer states into one destination state kept on info. When
        /// both sides have a state, the one with more rows is kept. The other side's span is
        /// masked, and its inserted rows are copied into the kept state row by row, matched by rear
        /// racking value.
        /// </summary>
        private void MergeLayerRangesL0L1LeftAndL0L1Right(RangeInfoOfPatternL0AndL1LeftAndRight info)
        {
            IModuleData destinationMergedState = null;
            IModuleData deleteMergedState = null;
            List<InsertRowInfo> insertedMergedRowInfos = null;
            List<InsertRowInfo> deleteInsertedMergedRowInfos = null;
            RangeInfoOfPatternL0AndL1 rangeInfo = null;
            RangeInfoOfPatternL0AndL1 deleteRangeInfo = null;

            if (info.rangeInfoLeft?.destinationMergedState != null && info.rangeInfoRight?.destinationMergedState != null)
            {
                // Ties go to the left side. For example, left 4 rows and right 4 rows keeps left;
                // left 3 and right 5 keeps right.
                if ((info.rangeInfoLeft?.destinationMergedState?.StateData?.NrOfRows ?? 0) >= (info.rangeInfoRight?.destinationMergedState?.StateData?.NrOfRows ?? 0))
                {
                    destinationMergedState = info.rangeInfoLeft?.destinationMergedState;
                    deleteMergedState = info.rangeInfoRight?.destinationMergedState;
                    insertedMergedRowInfos = info.rangeInfoLeft?.insertedMergedRowInfos;
                    deleteInsertedMergedRowInfos = info.rangeInfoRight?.insertedMergedRowInfos;
                    rangeInfo = info.rangeInfoLeft;
                    deleteRangeInfo = info.rangeInfoRight;
                }
                else
                {
                    destinationMergedState = info.rangeInfoRight?.destinationMergedState;
                    deleteMergedState = info.rangeInfoLeft?.destinationMergedState;
                    insertedMergedRowInfos = info.rangeInfoRight?.insertedMergedRowInfos;
                    deleteInsertedMergedRowInfos = info.rangeInfoLeft?.insertedMergedRowInfos;
                    rangeInfo = info.rangeInfoRight;
                    deleteRangeInfo = info.rangeInfoLeft;
                }
            }
            else if (info.rangeInfoLeft?.destinationMergedState != null)
            {
                // With only one side present, info points straight at that side's state and row
                // list; nothing is copied or masked.
                info.destinationMergedLeftAndRightState = info.rangeInfoLeft?.destinationMergedState;
                info.insertedMergedLeftRightRowInfos = info.rangeInfoLeft?.insertedMergedRowInfos;
                return;
            }
            else if (info.rangeInfoRight?.destinationMergedState != null)
            {
                info.destinationMergedLeftAndRightState = info.rangeInfoRight?.destinationMergedState;
                info.insertedMergedLeftRightRowInfos = info.rangeInfoRight?.insertedMergedRowInfos;
                return;

            }
            // Both widths and widening flags are read before the return below. A missing side
            // counts as width 0 and not widening.
            int maxCoveredLeftSize = info.rangeInfoLeft?.GetMaxSumCoverWidth() ?? 0;
            int maxCoveredRightSize = info.rangeInfoRight?.GetMaxSumCoverWidth() ?? 0;
            bool widenLeft = info.rangeInfoLeft?.IsWidening() ?? false;
            bool widenRight = info.rangeInfoRight?.IsWidening() ?? false;

            if (is1X1)
            {
                // In 1x1 mode both cover widths are doubled, for example 3 becomes 6.
                maxCoveredLeftSize *= 2;
                maxCoveredRightSize *= 2;
            }
            // If neither side had a state, deleteRangeInfo is still null and the method ends here.
            if (deleteRangeInfo?.destinationMergedState == null) return;
            // Without a span on the removed side, nothing is masked or merged.
            if (!deleteRangeInfo.GetMaxSpan(out int dstart, out int dlength))
            {
                return;
            }
            int start = dstart;
            int length = dlength;
            // end is inclusive. For example, start 10 and length 5 give end 14.
            int end = start + length - 1;
            int firstRangeInfoSymbolData = rangeInfo.GetFirstSymbolPosition();
            int firstDeleteRangeInfoSymbolData = deleteRangeInfo.GetFirstSymbolPosition();

            if (firstRangeInfoSymbolData != -1 && firstDeleteRangeInfoSymbolData != -1)
            {
                // The gap between the two first-symbol positions is split in half. Example: kept
                // at 20, removed at 11 gives a gap of 9, offset 4 and remainder 1.
                int shiftOffset = Math.Abs(firstRangeInfoSymbolData - firstDeleteRangeInfoSymbolData) / 2;
                int shiftReminder = Math.Abs(firstRangeInfoSymbolData - firstDeleteRangeInfoSymbolData) % 2;
                if (deleteRangeInfo.IsLeft())
                {
                    // Removed side on the left: its range ends at its first symbol plus the
                    // offset. With the numbers above, end = 11 + 4 = 15.
                    end = firstDeleteRangeInfoSymbolData + shiftOffset;
                }
                else
                {
                    // Removed side on the right: the offset and remainder are subtracted. For
                    // example, kept at 11 and removed at 20 give start = 20 - 4 - 1 = 15.
                    start = firstDeleteRangeInfoSymbolData - shiftOffset - shiftReminder;
                }
            }
            // Only the removed side's state is masked, over start..end, using the widening flags
            // and cover widths of both sides.
            MaskNotUsedPositionsInState(deleteRangeInfo.destinationMergedState.StateData, start, end, widenLeft, maxCoveredLeftSize, widenRight, maxCoveredRightSize, null);

            if (destinationMergedState == null || deleteMergedState == null || insertedMergedRowInfos == null || deleteInsertedMergedRowInfos == null)
            {
                return;
            }
            // info now refers to the kept side's own list instance, so the adds below grow that
            // same list.
            info.destinationMergedLeftAndRightState = destinationMergedState;
            info.insertedMergedLeftRightRowInfos = insertedMergedRowInfos;
            // Both counts are taken before the loop, so entries appended during the loop are never
            // visited by k.
            int insertRowInfoCount = insertedMergedRowInfos?.Count ?? 0;
            int deleteInsertedRowInfoCount = deleteInsertedMergedRowInfos?.Count ?? 0;

            int k = 0;
            int l = 0;

            // These flags on ik are set before any InsertTo call below and stay set afterwards.
            ik.IsTechnicMode = true;
            ik.UseTransparency = true;
            ik.HasWriteXYSrcOffsetData = true;
            NeedleDataKind kind = AllNeedleDataKinds; // other version: NeedleDataKind.Src | NeedleDataKind.Loop | NeedleDataKind.Lower | NeedleDataKind.All

            // Walks both row lists in step: k indexes the kept side's inserted rows, l the removed
            // side's. The loop runs until the removed side's list runs out, so rows left over on
            // the removed side after the kept side ends are appended.
            while (l < deleteInsertedRowInfoCount)
            {
                // Once k reaches insertRowInfoCount, actInserted is null and the append branch
                // below copies the remaining removed-side rows.
                InsertRowInfo actInserted = k < insertRowInfoCount ? insertedMergedRowInfos.ElementAt(k) : null;
                InsertRowInfo deleteInserted = deleteInsertedMergedRowInfos.ElementAt(l);

                if (actInserted == null)
                {
                    // Appends by inserting one row at index NrOfRows - 1 of the kept state, the
                    // position of its current last row.
                    IRowData[] insertRow = destinationMergedState.StateData.InsertRows(destinationMergedState.StateData.NrOfRows - 1, 1, true, false, false);
                    IRowData insertedRow = insertRow[0];
                    IRowData rowBeforeInserted = destinationMergedState.StateData.GetPreviousRow(insertedRow);

                    // The new row is prepared from the row before it, using the kept side's
                    // widening flag and its shape mark and stepping rows.
                    SetOutsideFormSrcRowAndNeedleToInsertedRow(insertedRow, rowBeforeInserted, rangeInfo.IsWidening(), rangeInfo.GetShapeRangesMarkRow(), rangeInfo.GetShapeRangesSteppingRow());

                    // The removed row's control data, including its racking, is copied onto the
                    // new row.
                    deleteInserted.rowInPattern.CopyControlDataTo(insertRow[0]);

                    Position<int> sourcePosition = new Position<int>() { X = 0, Y = deleteInserted.rowInPattern.RowIndex };
                    Position<int> tragetPosition = new Position<int>() { X = 0, Y = insertedRow.RowIndex };
                    // The copy width is the smaller needle count, so it stays within both states.
                    // For example, 120 and 100 needles copy 100.
                    int countNeedles = Math.Min(insertedRow.State.NrOfNeedles, deleteInserted.rowInPattern.State.NrOfNeedles);


                    // Two passes are made: first all needle data kinds, then the front needle
                    // actions on their own with a different flag. The same pattern repeats in each
                    // branch below.
                    ik.InsertTo(deleteInserted.rowInPattern.State, insertedRow.State, sourcePosition, tragetPosition, countNeedles, 1, kind, false, false, EdgingType.Exact, false);
                    ik.InsertTo(deleteInserted.rowInPattern.State, insertedRow.State, sourcePosition, tragetPosition, countNeedles, 1, NeedleDataKind.NeedleActionFront, false, true, EdgingType.Exact, false);

                    // The new entry keeps the removed row's metadata but points at the new row in
                    // the kept state.
                    InsertRowInfo newInfo = new InsertRowInfo()
                    {
                        rowInPattern = insertedRow,
                        rowBeforeInPattern = rowBeforeInserted,
                        rowInKe = deleteInserted.rowInKe,
                        mark = deleteInserted.mark,
                        tileEx = deleteInserted.tileEx,
                        rackValueKe = deleteInserted.rackValueKe,
                        rackRelationKe = deleteInserted.rackRelationKe,
                        rackMaxKe = deleteInserted.rackMaxKe,
                        countDistributeRows = deleteInserted.countDistributeRows,
                        isIgnoreForShift = deleteInserted.isIgnoreForShift,
                        singleRangeInfoIndex = deleteInserted.singleRangeInfoIndex
                    };
                    info.insertedMergedLeftRightRowInfos.Add(newInfo);
                    // Only l advances here; k stays at the count, so later removed rows also
                    // append.
                    l++;
                }
                else
                {
                    // The kept row is found again by its id, because rows inserted earlier in this
                    // loop can shift row indexes.
                    IRowData inserted = destinationMergedState.StateData.GetRowByUid(actInserted.rowInPattern.RowId);
                    IControlDataRackingRearValueRw insertedRackingValue = inserted.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                    IControlDataRackingRearValueRw deleteInsertedRackingValue = deleteInserted.rowInPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                    // A missing racking value becomes null. Two nulls compare equal under the
                    // lifted == below.
                    int? insertedRacking = insertedRackingValue.Value == null ? (int?)null : (int)insertedRackingValue.Value;
                    int? deleteInsertedRacking = deleteInsertedRackingValue.Value == null ? (int?)null : (int)deleteInsertedRackingValue.Value;

                    // Equal racking folds the removed row's data directly into the existing kept
                    // row.
                    if (insertedRacking == deleteInsertedRacking)
                    {
                        Position<int> sourcePosition = new Position<int>() { X = 0, Y = deleteInserted.rowInPattern.RowIndex };
                        Position<int> tragetPosition = new Position<int>() { X = 0, Y = inserted.RowIndex };
                        int countNeedles = Math.Min(inserted.State.NrOfNeedles, deleteInserted.rowInPattern.State.NrOfNeedles);

                        ik.InsertTo(deleteInserted.rowInPattern.State, inserted.State, sourcePosition, tragetPosition, countNeedles, 1, kind, false, false, EdgingType.Exact, false);
                        ik.InsertTo(deleteInserted.rowInPattern.State, inserted.State, sourcePosition, tragetPosition, countNeedles, 1, NeedleDataKind.NeedleActionFront, false, true, EdgingType.Exact, false);

                        // The previous row is read again, because a row inserted earlier may now
                        // sit just before this one.
                        actInserted.rowBeforeInPattern = actInserted.rowInPattern.State.GetPreviousRow(actInserted.rowInPattern);
                        if (!info.insertedMergedLeftRightRowInfos.Contains(actInserted))
                            info.insertedMergedLeftRightRowInfos.Add(actInserted);
                    }
                    else
                    {
                        // Racking differs and the removed row is an above-stitch row: a new row is
                        // inserted before the kept row to hold it.
                        if (deleteInserted.IsRowTheAboveStitch())
                        {
                            IRowData[] insertRow = destinationMergedState.StateData.InsertRows(inserted.RowIndex, 1, false, false, false);
                            IRowData insertedRow = insertRow[0];
                            IRowData rowBeforeInserted = destinationMergedState.StateData.GetPreviousRow(insertedRow);

                            SetOutsideFormSrcRowAndNeedleToInsertedRow(insertedRow, rowBeforeInserted, rangeInfo.IsWidening(), rangeInfo.GetShapeRangesMarkRow(), rangeInfo.GetShapeRangesSteppingRow());
                            deleteInserted.rowInPattern.CopyControlDataTo(insertRow[0]);

                            Position<int> sourcePosition = new Position<int>() { X = 0, Y = deleteInserted.rowInPattern.RowIndex };
                            Position<int> tragetPosition = new Position<int>() { X = 0, Y = insertedRow.RowIndex };
                            int countNeedles = Math.Min(insertedRow.State.NrOfNeedles, deleteInserted.rowInPattern.State.NrOfNeedles);

                            ik.InsertTo(deleteInserted.rowInPattern.State, insertedRow.State, sourcePosition, tragetPosition, countNeedles, 1, kind, false, false, EdgingType.Exact, false);
                            ik.InsertTo(deleteInserted.rowInPattern.State, insertedRow.State, sourcePosition, tragetPosition, countNeedles, 1, NeedleDataKind.NeedleActionFront, false, true, EdgingType.Exact, false);

                            InsertRowInfo newInfo = new InsertRowInfo()
                            {
                                rowInPattern = insertedRow,
                                rowBeforeInPattern = rowBeforeInserted,
                                rowInKe = deleteInserted.rowInKe,
                                mark = deleteInserted.mark,
                                tileEx = deleteInserted.tileEx,
                                rackValueKe = deleteInserted.rackValueKe,
                                rackRelationKe = deleteInserted.rackRelationKe,
                                rackMaxKe = deleteInserted.rackMaxKe,
                                countDistributeRows = deleteInserted.countDistributeRows,
                                isIgnoreForShift = deleteInserted.isIgnoreForShift,
                                singleRangeInfoIndex = deleteInserted.singleRangeInfoIndex
                            };
                            info.insertedMergedLeftRightRowInfos.Add(newInfo);
                            l++;
                            // continue skips the shared k++, so the same kept row is compared
                            // again with the next removed row.
                            continue;
                        }
                        else
                        {
                            // Otherwise the kept side moves on one row to find a place for the
                            // removed row.
                            k++;
                            if (k >= insertRowInfoCount)
                            {
                                // Leaving here goes back to the while condition. k now equals the
                                // count, so the append branch copies this removed-side row.
                                continue;
                            }
                            actInserted = insertedMergedRowInfos.ElementAt(k);
                            inserted = destinationMergedState.StateData.GetRowByUid(actInserted.rowInPattern.RowId);
                            insertedRackingValue = inserted.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                            insertedRacking = insertedRackingValue.Value == null ? (int?)null : (int)insertedRackingValue.Value;

                            bool insertRacking = false;
                            // If the next kept row's racking still differs, a new row is inserted
                            // before it and becomes the target. If it matches, the data goes into
                            // that existing kept row.
                            if (insertedRacking != deleteInsertedRacking)
                            {
                                insertRacking = true;

                                IRowData[] insertRow = destinationMergedState.StateData.InsertRows(inserted.RowIndex, 1, false, false, false);
                                IRowData insertedRow = insertRow[0];
                                IRowData rowBeforeInserted = destinationMergedState.StateData.GetPreviousRow(insertedRow);

                                SetOutsideFormSrcRowAndNeedleToInsertedRow(insertedRow, rowBeforeInserted, rangeInfo.IsWidening(), rangeInfo.GetShapeRangesMarkRow(), rangeInfo.GetShapeRangesSteppingRow());
                                deleteInserted.rowInPattern.CopyControlDataTo(insertRow[0]);

                                inserted = insertedRow;
                            }

                            Position<int> sourcePosition = new Position<int>() { X = 0, Y = deleteInserted.rowInPattern.RowIndex };
                            Position<int> tragetPosition = new Position<int>() { X = 0, Y = inserted.RowIndex };
                            int countNeedles = Math.Min(inserted.State.NrOfNeedles, deleteInserted.rowInPattern.State.NrOfNeedles);

                            ik.InsertTo(deleteInserted.rowInPattern.State, inserted.State, sourcePosition, tragetPosition, countNeedles, 1, kind, false, false, EdgingType.Exact, false);
                            ik.InsertTo(deleteInserted.rowInPattern.State, inserted.State, sourcePosition, tragetPosition, countNeedles, 1, NeedleDataKind.NeedleActionFront, false, true, EdgingType.Exact, false);

                            // An entry is added in both cases. In the matching case it is a second
                            // entry pointing at a kept row that is already listed.
                            InsertRowInfo newInfo = new InsertRowInfo()
                            {
                                rowInPattern = inserted,
                                rowBeforeInPattern = inserted.State.GetPreviousRow(inserted),
                                rowInKe = deleteInserted.rowInKe,
                                mark = deleteInserted.mark,
                                tileEx = deleteInserted.tileEx,
                                rackValueKe = deleteInserted.rackValueKe,
                                rackRelationKe = deleteInserted.rackRelationKe,
                                rackMaxKe = deleteInserted.rackMaxKe,
                                countDistributeRows = deleteInserted.countDistributeRows,
                                isIgnoreForShift = deleteInserted.isIgnoreForShift,
                                singleRangeInfoIndex = deleteInserted.singleRangeInfoIndex
                            };
                            info.insertedMergedLeftRightRowInfos.Add(newInfo);
                        }
                    }
                    // This k++ follows the advance made earlier in this pass, so k moves two steps
                    // in total. Example: kept racking [0, 2] and removed [2]. At k=0, l=0, 0
                    // differs from 2, so k moves to 1, which matches; afterwards k=2 and l=1, and
                    // the loop ends.
                    k++;
                    l++;
                }
            }
        }
        #endregion

        #region InserDestination Range
        /// <summary>
        /// Inserts the main range first, then each shape border option with its own mark and the
        /// following option as next. Marks by border count: 1 gives First only; 2 gives First and
        /// Last; 3 gives First, Second and Last; 5 gives First, Second, Inner, Inner and Last.
        /// </summary>
        private void InsertDoubling(RangeInfoOfPattern infoOfPatternRange, bool isInsertKnittingRange)
        {
            // The vertical offset is reset before any InsertRange call in this doubling.
            actVerticalOffset = 0;
            // The flag chooses between the knit range collection and the general range collection;
            // the main range is never given a next range.
            if (isInsertKnittingRange)
                InsertRange(infoOfPatternRange.collectionRangeKnit, null, infoOfPatternRange.isLeft, NeedleRangeMark.None, infoOfPatternRange.isWidening, infoOfPatternRange.kwLayer, isInsertKnittingRange);
            else
                InsertRange(infoOfPatternRange.collectionRange, null, infoOfPatternRange.isLeft, NeedleRangeMark.None, infoOfPatternRange.isWidening, infoOfPatternRange.kwLayer, isInsertKnittingRange);

            SingleRangeInfoOfPattern next = null;
            if (infoOfPatternRange.shapeBorderOptions.Count > 1)
            {
                next = infoOfPatternRange.shapeBorderOptions.ElementAt(1);
            }
            // shapeBorderOptions must hold at least one entry, because First() throws on an empty
            // sequence. Only this call can use FirstBorderMark.
            InsertRange(infoOfPatternRange.shapeBorderOptions.First(), next, infoOfPatternRange.isLeft, FirstBorderMark /* LeftOuter */, infoOfPatternRange.isWidening, infoOfPatternRange.kwLayer, isInsertKnittingRange);

            if (infoOfPatternRange.shapeBorderOptions.Count >= 3)
            {
                next = null;
                if (infoOfPatternRange.shapeBorderOptions.Count > 2)
                {
                    next = infoOfPatternRange.shapeBorderOptions.ElementAt(2);
                }
                InsertRange(infoOfPatternRange.shapeBorderOptions.ElementAt(1), next, infoOfPatternRange.isLeft, SecondBorderMark /* LeftInner */, infoOfPatternRange.isWidening, infoOfPatternRange.kwLayer, isInsertKnittingRange);
            }

            // Visits the middle entries from index 2 to Count - 2. The first, the second and the
            // last entry are handled outside this loop.
            for (int i = 2; i < infoOfPatternRange.shapeBorderOptions.Count - 1; i++)
            {
                next = null;
                if (i + 1 < infoOfPatternRange.shapeBorderOptions.Count)
                {
                    next = infoOfPatternRange.shapeBorderOptions.ElementAt(i + 1);
                }
                InsertRange(infoOfPatternRange.shapeBorderOptions.ElementAt(i), next, infoOfPatternRange.isLeft, InnerBorderMark /* RightInner */, infoOfPatternRange.isWidening, infoOfPatternRange.kwLayer, isInsertKnittingRange);
            }
            if (infoOfPatternRange.shapeBorderOptions.Count > 1)
            {
                // Runs whenever there is more than one option, with no next range, so the final
                // option always gets LastBorderMark.
                InsertRange(infoOfPatternRange.shapeBorderOptions.Last(), null, infoOfPatternRange.isLeft, LastBorderMark /* RightOuter */, infoOfPatternRange.isWidening, infoOfPatternRange.kwLayer, isInsertKnittingRange);
            }
        }

        /// <summary>
        /// Inserts one range's data when a matching tile exists. A failed lookup for a marked
        /// border range is reported in errorList instead.
        /// </summary>
        private void InsertRange(SingleRangeInfoOfPattern infoPattern, SingleRangeInfoOfPattern nextInfoPattern, bool left, NeedleRangeMark mark, bool isWidening, KwLayer kwLayer, bool isInsertKnittingRange)
        {
            if (GetTileAndRangeInfoOfTile(infoPattern, nextInfoPattern, left, mark, kwLayer, out KeTileExt tileEx, out SingelRangeInfoOfTile infoTile, out SingelRangeInfoOfTile nextInfoTile))
            {
                InsertDataOfRange(tileEx, infoTile, infoPattern, nextInfoTile, left, isWidening, isInsertKnittingRange);
            }
            else
            {
                // A main range (mark None) with no matching tile is skipped without any message.
                if (mark != NeedleRangeMark.None)
                {
                    // The reported position is the range's needle position on the current mark
                    // row.
                    Position<uint> keId = GetPatternState().GetPositionIdsAtIndex(infoPattern.position, actMarkRow.RowIndex);
                    List<string> searchPoints = new List<string>() { searchSyntaxGenerator.SearchPointById(keId.X, keId.Y) };
                    FID_NoModulTileFoundMessage errorItem = new FID_NoModulTileFoundMessage(GetPatternState(), searchPoints, keId);
                    // Messages are deduplicated by MessageCode and ShortSign, so repeated misses
                    // add only one entry.
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {
                        errorList.Add(errorItem);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first tile on the requested side that has a border option matching the range's
        /// mark, isBelow and coverWidth. It also looks for the option matching the next range. Both
        /// out values are reset first.
        /// </summary>
        private bool GetTileAndRangeInfoOfTile(SingleRangeInfoOfPattern infoPattern, SingleRangeInfoOfPattern nextInfoPattern, bool left, NeedleRangeMark mark, KwLayer kwLayer, out KeTileExt tileEx, out SingelRangeInfoOfTile infoTile, out SingelRangeInfoOfTile nextInfoTile)
        {
            AttribSide side = AttribSide.LeftSide;
            if (!left)
            {
                side = AttribSide.RightSide;
            }
            bool found = false;
            bool nextFound = false;

            tileEx = null;
            infoTile = null;
            nextInfoTile = null;
            // Tiles are visited in list order, and the first tile that matches wins; later matches
            // never replace it.
            foreach (KeTileExt t in tiles)
            {
                // Tiles with no side attribute, or with the other side, are skipped.
                if (t.tile.AttribValues.Side != null && t.tile.AttribValues.Side == side)
                {
                    // In Kw state a tile must also carry the same Kw layer.
                    if (State.IsStateKw)
                    {
                        if (!State.IsStateKw)
                            continue;
                        else
                        {
                            if (t.tile.AttribValues.KwLayer != kwLayer)
                            {
                                continue;
                            }
                        }
                    }
                    // Find returns only the first option with this mark. If that option fails the
                    // isBelow or coverWidth check, the tile is not used even if another option
                    // with the same mark would pass.
                    SingelRangeInfoOfTile info = t.shapeBorderOptions.Find((entry) =>
                    {
                        return entry.rmItem.RangeMark == mark;
                    });

                    if (info != null)
                    {
                        if (!found)
                        {
                            if (info.isBelow == infoPattern.isBelow)
                            {
                                if (info.coverWidth == infoPattern.coverWidth)
                                {
                                    tileEx = t;
                                    infoTile = info;
                                    found = true;
                                }
                            }
                        }

                    }
                    // The next range is matched by its own rangeMark, and in every qualifying
                    // tile, so nextInfoTile can come from a different tile than tileEx.
                    if (nextInfoPattern != null)
                    {
                        info = t.shapeBorderOptions.Find((entry) =>
                        {
                            return entry.rmItem.RangeMark == nextInfoPattern.rangeMark;
                        });

                        if (info != null)
                        {
                            if (!nextFound)
                            {
                                if (info.isBelow == nextInfoPattern.isBelow)
                                {
                                    if (info.coverWidth == nextInfoPattern.coverWidth)
                                    {
                                        nextInfoTile = info;
                                        nextFound = true;
                                    }
                                }
                            }
                        }
                    }
                    // The loop ends early once every needed result is found: the tile alone when
                    // there is no next range, otherwise the tile and the next option.
                    if (nextInfoPattern == null && found)
                    {
                        break;
                    }
                    if (nextInfoPattern != null && found && nextFound)
                    {
                        break;
                    }

                }
            }
            // Only the main match decides the result; nextInfoTile can still be null when true is
            // returned.
            return found;
        }



        #endregion


    }

}
