/*
 * Widens or narrows the state of a knitting element by one stretch step when a region is converted
 * to the 1x1 technique, and copies collected error messages to the design state.
 * ConvertKnittingElementTo1x1Technic picks the direction from the two region kinds. It reads
 * column bounds through GetNotDontCareWidth into the fields firstColumnInside, lastColumnInside,
 * leftConnectionColumn and rightConnectionColumn, which StretchState then reads, so that
 * measurement must come first. Widening can add needles, recentre the inside block with MoveData
 * and copy the right connection column. Narrowing pulls that column inward and hands the
 * right-hand columns to SetOutside and SetDontCare. Both directions end with AdjustRacking and a
 * renumbering of visual rows.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using System;
using System.Linq;

namespace Phx.Components.Business
{
    internal partial class Technic1x1 : ITechnic1x1
    {
        /// <summary>
        /// Replaces the design state's evidence messages with the Data of every collected error
        /// message, keeping their order; no messages give an empty array.
        /// </summary>
        private void PublishErrors()
        {
            this.designState.EvidenceMessages = this.errorMessages.Select(message=> message.Data).ToArray();
        }
    
        /// <summary>
        /// Returns false and changes no state unless one of two cases holds: a variable left or
        /// right border region gives factor 1 (widen), or an All or Body region whose origin kind
        /// is a variable border gives factor -1 (narrow). Both regions must then exist in
        /// state.Regions and own at least one row, because their keys are dereferenced and First
        /// and Last throw when nothing matches.
        /// </summary>
        public bool ConvertKnittingElementTo1x1Technic(IModuleData ke, ModuleRegionKind regionKind,
                                                       ModuleRegionKind orgKind)
        {
            // Stored before the early return, so the field is updated even when false is returned.
            this.patternProjectData = ke.PatternProject;
            var stretchFactor = 0;
            if (regionKind == ModuleRegionKind.VariableLeftBorder ||
                regionKind == ModuleRegionKind.VariableRightBorder)
            {
                stretchFactor = 1;
            }

            // regionKind cannot pass both tests, so at most one of them sets the factor.
            if (regionKind == ModuleRegionKind.All || regionKind == ModuleRegionKind.Body)
            {
                if (orgKind == ModuleRegionKind.VariableLeftBorder || orgKind == ModuleRegionKind.VariableRightBorder)
                {
                    stretchFactor = -1;
                }
            }

            if (stretchFactor == 0)
            {
                return false;
            }

            var state = ke.StateData;
            var keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            var actRegion = state.Regions.ToList().Find(entry => entry.RegionKind == regionKind);
            var orgRegion = state.Regions.ToList().Find(entry => entry.RegionKind == orgKind);
            // By default the range covers every row. The narrowing branch measures over this full
            // range, while the widening branch first replaces it with the origin region's rows.
            var firstRowRegion = 0;
            var lastRowRegion = ke.StateData.NrOfRows - 1;
            if (stretchFactor > 0)
            {
                // Columns are measured over the origin region's rows, then the range switches to
                // the active region's rows for every write that follows.
                firstRowRegion = ke.StateData.Rows.First(rowData => rowData.RegionOrSinglePatternKey.Key == orgRegion.Key.Key).RowIndex;
                lastRowRegion = ke.StateData.Rows.Last(rowData => rowData.RegionOrSinglePatternKey.Key == orgRegion.Key.Key).RowIndex; 
                // Fills the four column fields that StretchState and the copy loop below depend
                // on.
                GetNotDontCareWidth(ke.StateData, firstRowRegion, lastRowRegion, out this.firstColumnInside, out this.lastColumnInside, out this.leftConnectionColumn, out this.rightConnectionColumn);
                firstRowRegion = ke.StateData.Rows.First(rowData => rowData.RegionOrSinglePatternKey.Key == actRegion.Key.Key).RowIndex;
                lastRowRegion = ke.StateData.Rows.Last(rowData => rowData.RegionOrSinglePatternKey.Key == actRegion.Key.Key).RowIndex;
                // StretchState returns true on every path, so SetDontCare(state) always runs here.
                if (this.StretchState(ke.StateData, stretchFactor, false))
                {
                    this.SetDontCare(ke.StateData);
                }

                // Runs only when rightConnectionColumn is non-negative. With firstColumnInside 10
                // and lastColumnInside 19 the inside is 10 wide, so with factor 1 the column at 20
                // is copied to 30 in each active-region row.
                if (this.rightConnectionColumn >= 0)
                {
                    var insertPos = ((this.lastColumnInside - this.firstColumnInside) + 1) *
                                    stretchFactor;
                    for (var rowNr = firstRowRegion; rowNr <= lastRowRegion; rowNr++)
                    {
                        var row = ke.StateData.GetRowByIndex(rowNr);
                        // Each array is fetched writeable, changed at one index and stored back
                        // with Set, for symbols and both color sides alike.
                        var symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                            .GetWriteable();
                        var colorsFront = row
                            .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                            .GetWriteable();
                        var colorsRear = row
                            .GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                            .GetWriteable();

                        symbolIds[this.rightConnectionColumn + insertPos] = symbolIds[this.rightConnectionColumn];
                        colorsFront[this.rightConnectionColumn + insertPos] = colorsFront[this.rightConnectionColumn];
                        colorsRear[this.rightConnectionColumn + insertPos] = colorsRear[this.rightConnectionColumn];

                        row.Set(NeedleDataKind.SymbolId, symbolIds);
                        row.Set(NeedleDataKind.ColorIndexFront, colorsFront);
                        row.Set(NeedleDataKind.ColorIndexRear, colorsRear);
                    }
                }

                // Run on the active region's rows after the width has grown, with the same factor.
                this.ShiftData(ke.StateData, firstRowRegion, lastRowRegion, stretchFactor, false);
                this.AdjustRacking(ke.StateData, firstRowRegion, lastRowRegion, stretchFactor);
            }
            else
            {
                // Narrowing measures columns across every row of the state, not just one region.
                this.GetNotDontCareWidth(ke.StateData, firstRowRegion, lastRowRegion, out this.firstColumnInside, out this.lastColumnInside, out this.leftConnectionColumn, out this.rightConnectionColumn);
                firstRowRegion = ke.StateData.Rows.First(rowData => rowData.RegionOrSinglePatternKey.Key == actRegion.Key.Key).RowIndex;
                lastRowRegion = ke.StateData.Rows.Last(rowData => rowData.RegionOrSinglePatternKey.Key == actRegion.Key.Key).RowIndex;
                // Here ShiftData runs before StretchState, the reverse of the widening order;
                // StretchState changes nothing for a negative factor in either kind of state.
                this.ShiftData(ke.StateData, firstRowRegion, lastRowRegion, stretchFactor, false);
                this.StretchState(ke.StateData, stretchFactor, false);
                // Start of the right outside area when there is no connection column: half of
                // lastColumnInside plus one, so 19 gives 10.
                var startPosOutsideRight = this.lastColumnInside / 2 + 1;
                if (this.rightConnectionColumn >= 0)
                {
                    var tmpSize = (this.lastColumnInside - this.firstColumnInside) + 1;
                    // stretchFactor - 1 is -2 here, so toPos is minus half the inside width,
                    // truncated toward zero. A width of 11 gives -5, so a connection column at 20
                    // moves to 15 and the outside area starts at 16.
                    var toPos = tmpSize / (stretchFactor - 1);
                    startPosOutsideRight = this.rightConnectionColumn + toPos + 1; 
                    for (var rowNr = firstRowRegion; rowNr <= lastRowRegion; rowNr++)
                    {
                        ke.StateData.GetRowByIndex(rowNr).MoveNeedles(this.rightConnectionColumn, this.rightConnectionColumn + toPos, 1);
                    }
                }

                // Reduces to NrOfNeedles - startPosOutsideRight, the number of columns from that
                // start to the last needle; 40 needles and start 16 give 24.
                var actInsertCnt = (ke.StateData.NrOfNeedles - 1 - startPosOutsideRight) + 1;
                // The same span of the active rows goes first to SetOutside and then to
                // SetDontCare.
                this.SetOutside(ke.StateData, firstRowRegion, lastRowRegion, startPosOutsideRight, actInsertCnt);
                this.SetDontCare(ke.StateData, firstRowRegion, lastRowRegion, startPosOutsideRight, actInsertCnt);
                this.AdjustRacking(ke.StateData, firstRowRegion, lastRowRegion, stretchFactor);
            }

            // Ranges are read over all rows. If only one comes back, the active region's rows are
            // raised by one first and the ranges are read again, so the loop below uses the
            // recomputed list.
            var actVisibleRowRanges = state.GetVisualRowRanges(0, state.NrOfRows - 1).ToList();
            if (actVisibleRowRanges.Count == 1)
            {
                firstRowRegion = ke.StateData.Rows.First(rowData => rowData.RegionOrSinglePatternKey.Key == actRegion.Key.Key).RowIndex;
                lastRowRegion = ke.StateData.Rows.Last(rowData => rowData.RegionOrSinglePatternKey.Key == actRegion.Key.Key).RowIndex;
                for (var rowNr = firstRowRegion; rowNr <= lastRowRegion; rowNr++)
                {
                    ke.StateData.GetRowByIndex(rowNr).VisualRowNumber += 1;
                }

                actVisibleRowRanges = state.GetVisualRowRanges(0, state.NrOfRows - 1).ToList();
            }

            // Each row inside each range is raised by one more, so an active-region row can be
            // raised twice when the single-range case applied.
            foreach (var rowRange in actVisibleRowRanges)
            {
                foreach (var rowData in state.Rows.Where(entry =>
                    entry.RowIndex >= rowRange.From && entry.RowIndex <= rowRange.To))
                {
                    rowData.VisualRowNumber++;
                }
            }


            return true;
        }

        /// <summary>
        /// Moves count columns from fromPos to toPos: first the column cycle data, then the needle
        /// data of the rows firstRowOfRegion to lastRowOfRegion. Those rows come from class
        /// members, not parameters, so they must hold the intended rows before StretchState reaches
        /// this call.
        /// </summary>
        private void MoveData(IStateDataBase state, int fromPos, int toPos, int count)
        {
            var gp = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            gp.State = state;
            for (var actColumnNr = 0; actColumnNr < count; actColumnNr++)
            {
                // When moving right, the block is visited from its end backwards, so an
                // overlapping destination never overwrites a source not yet read: fromPos 2, toPos
                // 4 and count 3 copy sources 4, 3, 2 into 6, 5, 4. Moving left, or staying in
                // place, visits the block forward.
                var sourceColumnNr = fromPos < toPos ? fromPos + count - 1 - actColumnNr : fromPos + actColumnNr;
                var destColumnNr = fromPos < toPos ? toPos + count - 1 - actColumnNr : toPos + actColumnNr;
                var actColumnData = state.GetColumnByIndex(sourceColumnNr);
                if (actColumnData != null)
                {
                    var programOutputConditions = actColumnData
                        .GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                    
                    // Only columns that hold at least one cycle key are moved, and their source is
                    // cleared. A destination whose source is empty keeps whatever it had.
                    if (programOutputConditions.Keys.Length > 0)
                    {
                        state.GetColumnByIndex(destColumnNr)
                            .Set(ControlDataKind.ColumnCycles, programOutputConditions.GetWriteable());
                        actColumnData.Set(ControlDataKind.ColumnCycles, null);
                    }
                }
            }

            for (var rowNr = firstRowOfRegion; rowNr <= lastRowOfRegion; rowNr++)
            {
                var rowData = state.GetRowByIndex(rowNr);
                rowData.MoveNeedles(fromPos, toPos, count);
                // The vacated needles get float actions, empty color keys and no system
                // modification. Moving from 10 to 5 with count 8 vacates 13 to 17, which is
                // fromPos - toPos needles starting at toPos + count.
                if (fromPos > toPos)
                {
                    var actNeedleActionFront = rowData
                        .GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var actNeedleActionRear = rowData
                        .GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var actColorIndexFront = rowData
                        .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var actColorIndexRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                        .GetWriteable();
                    var actSysModFront = rowData
                        .GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)
                        .GetWriteable();
                    var actSysModRear = rowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)
                        .GetWriteable();
                    
                    actNeedleActionFront.Fill(toPos + count, fromPos - toPos, NeedleActionId.Float);
                    actNeedleActionRear.Fill(toPos + count, fromPos - toPos, NeedleActionId.Float);
                    actColorIndexFront.Fill(toPos + count, fromPos - toPos, Key16.Empty);
                    actColorIndexRear.Fill(toPos + count, fromPos - toPos, Key16.Empty);
                    actSysModFront.Fill(toPos + count, fromPos - toPos, SystemModificationKind.NoSysMod);
                    actSysModRear.Fill(toPos + count, fromPos - toPos, SystemModificationKind.NoSysMod);
                    
                    rowData.Set(NeedleDataKind.NeedleActionFront, actNeedleActionFront);
                    rowData.Set(NeedleDataKind.NeedleActionRear, actNeedleActionRear);
                    rowData.Set(NeedleDataKind.ColorIndexFront, actColorIndexFront);
                    rowData.Set(NeedleDataKind.ColorIndexRear, actColorIndexRear);
                    rowData.Set(NeedleDataKind.SystemModificationFront, actSysModFront);
                    rowData.Set(NeedleDataKind.SystemModificationRear, actSysModRear);
                }
                else
                {
                    // Moving right, for example from 5 to 10 with count 8, vacates 5 to 9, which
                    // is toPos - fromPos needles starting at fromPos. Equal positions give a
                    // length of zero.
                    var actNeedleActionFront = rowData
                        .GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var actNeedleActionRear = rowData
                        .GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var actColorIndexFront = rowData
                        .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var actColorIndexRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    
                    var actSysModFront = rowData
                        .GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                    var actSysModRear = rowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)
                        .GetWriteable();
                    
                    actNeedleActionFront.Fill(fromPos, toPos - fromPos, NeedleActionId.Float);
                    actNeedleActionRear.Fill(fromPos, toPos - fromPos, NeedleActionId.Float);
                    actColorIndexFront.Fill(fromPos, toPos - fromPos, Key16.Empty);
                    actColorIndexRear.Fill(fromPos, toPos - fromPos, Key16.Empty);
                    actSysModFront.Fill(fromPos, toPos - fromPos, SystemModificationKind.NoSysMod);
                    actSysModRear.Fill(fromPos, toPos - fromPos, SystemModificationKind.NoSysMod);
                    
                    rowData.Set(NeedleDataKind.NeedleActionFront, actNeedleActionFront);
                    rowData.Set(NeedleDataKind.NeedleActionRear, actNeedleActionRear);
                    rowData.Set(NeedleDataKind.ColorIndexFront, actColorIndexFront);
                    rowData.Set(NeedleDataKind.ColorIndexRear, actColorIndexRear);
                    rowData.Set(NeedleDataKind.SystemModificationFront, actSysModFront);
                    rowData.Set(NeedleDataKind.SystemModificationRear, actSysModRear);
                }
            }
        }

        /// <summary>
        /// Grows the needle count for a positive factor and, for state that is not module state,
        /// recentres the inside block. A zero or negative factor leaves the state unchanged, and
        /// the result is always true. It reads firstColumnInside, lastColumnInside and
        /// rightConnectionColumn, so these must already be measured.
        /// </summary>
        private bool StretchState(IStateDataBase state, int stretchFactor, bool shapeToPattern)
        {
            var firstPosSource = this.firstColumnInside;
            var insertedCntBefore = 0;
            var needleAction = NeedleActionId.Float;
            // Module state is padded with tuck actions and only at the right. Other state is
            // padded with float actions, and only in the branch below, which also requires
            // shapeToPattern to be false.
            if (state is IModuleStateData)
            {
                needleAction = NeedleActionId.Tuck;
                if (stretchFactor > 0)
                {
                    var size = ((this.lastColumnInside - firstPosSource) + 1);
                    var destLastPos = state.NrOfNeedles - 1;
                    // The width must hold factor + 1 copies of the inside after its left offset,
                    // plus one column for a right connection. For an inside of 10 to 19 with
                    // factor 1 that is 10*2 + 10 + 1 = 31, so with 25 needles, 6 are appended and
                    // needles 25 to 30 get tuck actions in every row.
                    var actNewWidth = (size * (stretchFactor + 1)) + firstPosSource;

                    if (this.rightConnectionColumn >= 0)
                    {
                        actNewWidth += 1;
                    }

                    if (actNewWidth > state.NrOfNeedles)
                    {
                        var actInsertingCnt = actNewWidth - state.NrOfNeedles;
                        state.InsertNeedles(destLastPos, actInsertingCnt, true, false, false);
                        foreach (var rowData in state.Rows)
                        {
                            var needleActionFront = rowData
                                .GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            var needleActionRear = rowData
                                .GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            needleActionFront.Fill(destLastPos + 1, actInsertingCnt, needleAction);
                            needleActionRear.Fill(destLastPos + 1, actInsertingCnt, needleAction);
                            rowData.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                            rowData.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                        }
                    }
                }
            }
            else if ((stretchFactor > 0) && !shapeToPattern)
            {
                var size = this.lastColumnInside - firstPosSource + 1;
                var destLastPos = state.NrOfNeedles - 1;
                var actNewWidth = size * (stretchFactor + 1);
                if (actNewWidth + firstPosSource > state.NrOfNeedles)
                {
                    // The inside should start (actNewWidth - size) / 2 columns into the new width,
                    // which is size*factor/2. Any shortfall on the left, or overflow on the right,
                    // becomes needles inserted there, and a negative count is clamped to zero.
                    var newStartPosInside = (actNewWidth - size) / 2;
                    insertedCntBefore = newStartPosInside - this.firstColumnInside;
                    // For an inside of 2 to 11 in 14 needles with factor 1: size 10, new width 20,
                    // start 5, so 3 needles go before and 5 + 11 + 1 - 14 = 3 go after, giving 20.
                    var insertedCntAfter = (newStartPosInside + this.lastColumnInside + 1) - state.NrOfNeedles;
                    insertedCntBefore = Math.Max(insertedCntBefore, 0);
                    insertedCntAfter = Math.Max(insertedCntAfter, 0);
                    if ((insertedCntBefore > 0) || (insertedCntAfter > 0))
                    {
                        // After both inserts, the old needles span insertedCntBefore to
                        // destLastPos + insertedCntBefore, and the fills and column clearing below
                        // rely on that.
                        state.InsertNeedles(state.NrOfNeedles - 1, insertedCntAfter, true, false, false);
                        state.InsertNeedles(0, insertedCntBefore, false, false, false);

                        // Pads the right by the remainder of the width modulo factor + 1; with
                        // factor 1 an odd width such as 21 gains one needle and becomes 22.
                        var moduloValue = state.NrOfNeedles % (stretchFactor + 1);
                        if (moduloValue != 0)
                        {
                            state.InsertNeedles(state.NrOfNeedles - 1, moduloValue, true, false, false);
                        }

                        // This is the original width plus both insertions; needles are appended
                        // only if the state is still narrower than that.
                        var requiredWidth = destLastPos + insertedCntAfter + 1 + insertedCntBefore;
                        if (requiredWidth > state.NrOfNeedles)
                        {
                            state.InsertNeedles(state.NrOfNeedles - 1,
                                requiredWidth - state.NrOfNeedles, true, false, false);
                        }

                        foreach (var actRowData in state.Rows)
                        {
                            var actNeedleActionFront = actRowData
                                .GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                                .GetWriteable();
                            var actNeedleActionRear = actRowData
                                .GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                                .GetWriteable();
                            var actColorIndexFront = actRowData
                                .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                                .GetWriteable();
                            var actColorIndexRear = actRowData
                                .GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                                .GetWriteable();
                            var actSystemModificationFront =
                                actRowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind
                                    .SystemModificationFront).GetWriteable();
                            var actSystemModificationRear =
                                actRowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind
                                    .SystemModificationRear).GetWriteable();
                            
                            // The new left columns of each row are cleared with needleData and
                            // given the padding action, color key 0 and no system modification.
                            // The right block gets the same values, starting just after the old
                            // last needle.
                            actRowData.ClearNeedles(0, insertedCntBefore, false, this.needleData);
                            actNeedleActionFront.Fill(0, insertedCntBefore, needleAction);
                            actNeedleActionRear.Fill(0, insertedCntBefore, needleAction);
                            actColorIndexFront.Fill(0, insertedCntBefore, (Key16)0);
                            actColorIndexRear.Fill(0, insertedCntBefore, (Key16)0);
                            actSystemModificationFront.Fill(0, insertedCntBefore, SystemModificationKind.NoSysMod);
                            actSystemModificationRear.Fill(0,insertedCntBefore, SystemModificationKind.NoSysMod);

                            actRowData.ClearNeedles(destLastPos + insertedCntBefore + 1, insertedCntAfter, false, this.needleData);
                            actNeedleActionFront.Fill(destLastPos + insertedCntBefore + 1, insertedCntAfter,
                                needleAction);
                            actNeedleActionRear.Fill(destLastPos + insertedCntBefore + 1, insertedCntAfter,
                                needleAction);
                            actColorIndexFront.Fill(destLastPos + insertedCntBefore + 1, insertedCntAfter, (Key16)0);
                            actColorIndexRear.Fill(destLastPos + insertedCntBefore + 1, insertedCntAfter, (Key16)0);
                            actSystemModificationFront.Fill(destLastPos + insertedCntBefore + 1, insertedCntAfter,
                            SystemModificationKind.NoSysMod);
                                actSystemModificationRear.Fill(destLastPos + insertedCntBefore + 1, insertedCntAfter,
                                 SystemModificationKind.NoSysMod);

                            actRowData.Set(NeedleDataKind.NeedleActionFront, actNeedleActionFront);
                            actRowData.Set(NeedleDataKind.NeedleActionRear, actNeedleActionRear);
                            actRowData.Set(NeedleDataKind.ColorIndexFront, actColorIndexFront);
                            actRowData.Set(NeedleDataKind.ColorIndexRear, actColorIndexRear);
                            actRowData.Set(NeedleDataKind.SystemModificationFront, actSystemModificationFront);
                            actRowData.Set(NeedleDataKind.SystemModificationRear, actSystemModificationRear);
                        }

                        // Inserted columns lose their column cycles; an index with no column data
                        // is skipped.
                        for (var columnNr = 0; columnNr < insertedCntBefore; columnNr++)
                        {
                            var columnData = state.GetColumnByIndex(columnNr);
                            if (columnData != null)
                            {
                                columnData.Set(ControlDataKind.ColumnCycles, null);
                            }
                        }
                        for (var columnNr = 0; columnNr < insertedCntAfter; columnNr++)
                        {
                            var columnData = state.GetColumnByIndex(destLastPos + insertedCntBefore + 1 + columnNr);
                            if (columnData != null)
                            {
                                columnData.Set(ControlDataKind.ColumnCycles, null);
                            }
                        }
                    }
                }

                // After the insertions the inside starts at actFirstPos, and it is moved left by
                // half its size but never past column 0. In the example above, actFirstPos 5 and
                // size 10 give a start of 0, so ten columns move from 5 to 0. A one-column inside,
                // or one already at 0, stays where it is.
                var actFirstPos = firstPosSource + insertedCntBefore;
                var startPosInside = actFirstPos - size / 2;
                startPosInside = Math.Max(startPosInside, 0);
                if ((actFirstPos > startPosInside) && (startPosInside >= 0))
                {
                    this.MoveData(state, actFirstPos, startPosInside, size);
                }
            }

            return true;
        }

        /// <summary>
        /// Applies only to module state. For each All or Body region it measures columns over that
        /// region's rows and passes the columns to the right of the last inside column to the
        /// five-argument SetDontCare. Each such region must own at least one row, or First throws.
        /// </summary>
        private void SetDontCare(IStateDataBase state)
        {
            if (state is not IModuleStateData actModuleState)
            {
                return;
            }

            foreach (var region in actModuleState.Regions.Where(entry => entry.RegionKind == ModuleRegionKind.All || entry.RegionKind == ModuleRegionKind.Body))
            {
                var firstRowTmp = state.Rows.First(rowData => rowData.RegionOrSinglePatternKey.Key == region.Key.Key)
                    .RowIndex;
                var lastRowTmp = state.Rows.Last(rowData => rowData.RegionOrSinglePatternKey.Key == region.Key.Key)
                    .RowIndex;
                this.GetNotDontCareWidth(state, firstRowTmp, lastRowTmp, out var firstInside, out var lastInside, out _,
                    out _);
                // This is a count, not a position: with 40 needles and lastInside 29 it is 10,
                // covering columns 30 to 39.
                var endPosOutsideRight = state.NrOfNeedles - lastInside - 1;
                this.SetDontCare(state, firstRowTmp, lastRowTmp, lastInside + 1, endPosOutsideRight);
            }
        }
    }
}
