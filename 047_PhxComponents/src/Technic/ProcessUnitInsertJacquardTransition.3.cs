/*
 * Inserts a jacquard transition block from a template tile into the pattern State, either below or
 * above the row named by the range info. Template rows marked Single become newly inserted pattern
 * rows, while Start and End rows are laid over existing rows chosen by GetRowsForOverwrite. Each
 * template-to-pattern pairing is recorded in the shared insertRanges list, which is cleared on
 * entry and then drives a final pass that copies control data and recolours knit rows. Below the
 * row, the work may instead be split into one InsertTransition call per free needle range, or
 * skipped when jacquard already occupies the needles. After inserting rows below, it renumbers
 * visual rows and reruns the automatic transfer calculation over the affected window.
 */
using System;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitInsertJacquardTransition : ProcessUnitTechnicBase, IProcessUnitInsertJacquardTransition
    {
        /// <summary>
        /// The tile supplies the transition rows and repeat ranges. rangeInfo supplies the anchor
        /// row, the needle range PosFrom..PosTo and the direction through IsBelow. Results go into
        /// State and into the insertRanges field, not into a return value.
        /// </summary>
        private void InsertTransitionBlock(Phx.Components.Data.PatternData.State.KeTile tile, ProcessUnitInsertJacquardTransition.JacquardRangeInfo rangeInfo)
        {
            // Keeps the template rows in tile order. Only the three transition symbols count, and
            // rows with any other symbol take no part in the block.
            System.Collections.Generic.List<Phx.Components.Data.PatternData.State.KeTile.RowData> transitionRows = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(tile.RowList, e => e.SymbolId == Phx.Components.Data.PatternData.State.SymbolId.DoubleBedLeftTransitionSingle || e.SymbolId == Phx.Components.Data.PatternData.State.SymbolId.DoubleBedLeftTransitionStart || e.SymbolId == Phx.Components.Data.PatternData.State.SymbolId.DoubleBedLeftTransitionEnd));
            // Only Start and End rows need an existing pattern row to overwrite, because Single
            // rows are inserted new. For template rows [Start, Single, End] this count is 2.
            int nrOfRequiredTransitionRows = transitionRows.FindAll(e => e.SymbolId == Phx.Components.Data.PatternData.State.SymbolId.DoubleBedLeftTransitionStart || e.SymbolId == Phx.Components.Data.PatternData.State.SymbolId.DoubleBedLeftTransitionEnd).Count;
            // insertRanges is a field that the closing loop reads. Clearing it here keeps entries
            // from an earlier call from being applied again.
            insertRanges.Clear();
            System.ValueTuple<Phx.Components.Data.Key16, Phx.Components.Data.Key16> transitionColor;
            if (rangeInfo.IsBelow == true)
            {
                // Anchor rows at index 0 or 1 skip the allocation check and go straight to the
                // whole-range path.
                if (rangeInfo.Row.RowIndex > 1 /*No check above row 0*/)
                {
                    var checkResult = CheckAllocationOnNeedlesInRange(rangeInfo);
                    // If jacquard already overlaps these needles, the pattern is left unchanged.
                    if (checkResult.jacquardOverlaps)
                    {
                        //Jacquard already existing at these positions
                        return;
                    }
                    else if (!checkResult.isFloating && checkResult.ranges.Any())
                    {
                        // Each free needle range gets its own InsertTransition call with narrowed
                        // bounds. A span with Start 5 and Count 4 gives PosFrom 5 and PosTo 8.
                        // Both neighbour keys take the block's own key, and IsWholeWidth is false.
                        foreach (Data.PhxSpan<int> range in checkResult.ranges)
                        {
                            var newRangeInfo = new ProcessUnitInsertJacquardTransition.JacquardRangeInfo()
                            {
                                JacType = rangeInfo.JacType,
                                Row = rangeInfo.Row,
                                PictureSide = rangeInfo.PictureSide,
                                PosFrom = range.Start,
                                PosTo = range.Start + range.Count - 1,
                                IsBelow = rangeInfo.IsBelow,
                                JacKey = rangeInfo.JacKey,
                                JacKeyLeftNeighbor = rangeInfo.JacKey,
                                JacKeyRightNeighbor = rangeInfo.JacKey,
                                IsWholeWidth = false,
                                KeKey = rangeInfo.KeKey,
                                LastRowOfJacquard = rangeInfo.LastRowOfJacquard,
                                RowOfKe = rangeInfo.RowOfKe,
                            };
                            InsertTransition(newRangeInfo);
                        }
                        // Returning here stops the whole range from also being processed below,
                        // since the per-range calls already covered it.
                        return;
                    }
                }
                // A colorKeyTransition key of 0 means the colour is read from the row edge, with
                // false for this below case and true in the above branch. Item1 becomes the
                // YcDefinition colour index and Item2 the design colour index.
                transitionColor = colorKeyTransition.Key == 0 ? GetColorFromRowEdge(rangeInfo, false) : GetYcDefinitionColorFromVisualRow(rangeInfo.Row, colorKeyTransition);
                System.Collections.Generic.List<Phx.Components.Data.PatternData.State.IRowData> rows = GetRowsForOverwrite(rangeInfo, nrOfRequiredTransitionRows);
                // If too few rows can be overwritten, nothing is inserted, not even the Single
                // rows, and insertRanges stays empty.
                if (rows.Count < nrOfRequiredTransitionRows)
                {
                    return;
                }
                if (rows.Any())
                {
                    // When lastRowOfStart is set (not -1) and reaches the first overwrite row's
                    // index, the block is dropped.
                    if (lastRowOfStart != -1 && lastRowOfStart >= rows.First().RowIndex)
                    {
                        return;
                    }
                    else if (IsJacquardInRange(rows.First(), rangeInfo.PosFrom, rangeInfo.PosTo))
                    {
                        return;
                    }
                }
                int insertedRowCount = 0;
                // New rows go in at this row's index by default.
                Phx.Components.Data.PatternData.State.IRowData insertRow = rangeInfo.Row;
                if (insertRow.RowIndex > 0)
                {
                    var insertRowAbove = State.GetRowByIndex(insertRow.RowIndex - 1);
                    // If the row above is a transfer row with the same visual row number and no
                    // auxiliary transfer up or down, the insertion point moves to the transfer
                    // row's index.
                    if (insertRowAbove.IsTransferRow)
                    {
                        bool visualRowEqual = insertRow.VisualRowNumber == insertRowAbove.VisualRowNumber;
                        if (!insertRowAbove.IsAnyAuxTransferDownInRow() && !insertRowAbove.IsAnyAuxTransferUpInRow() && visualRowEqual)
                        {
                            insertRow = insertRowAbove;
                        }
                    }
                }
                bool takeOverTransportRacking = false;
                if (insertRow.RowIndex > 0)
                {
                    Phx.Components.Data.PatternData.State.IRowData rowOfPattern = State.GetRowByIndex(insertRow.RowIndex);
                    Phx.Components.Data.PatternData.State.IRowData rowOfPatternAbove = State.GetRowByIndex(insertRow.RowIndex - 1);

                    // other version (its transport racking cycles; no such control data kind here): the rows never take over transport racking.
                    // Phx.Components.Data.PatternData.State.IControlDataCycles transportRackingCyclesRaw = rowOfPattern.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles);
                    // Phx.Components.Data.PatternData.State.IControlDataCycles transportRackingCyclesRawAbove = rowOfPatternAbove.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles);
                    // takeOverTransportRacking = transportRackingCyclesRaw.Count() > 0 && transportRackingCyclesRaw.Keys.SequenceEqual(transportRackingCyclesRawAbove.Keys);
                }
                // This index into rows advances for every template row, Single ones included, so
                // rows[i] pairs with the i-th template row.
                int insertedNetCount = 0;
                foreach (Phx.Components.Data.PatternData.State.KeTile.RowData defRow in transitionRows)
                {
                    if (defRow.SymbolId == Phx.Components.Data.PatternData.State.SymbolId.DoubleBedLeftTransitionSingle)
                    {
                        Phx.Components.Data.PatternData.State.IRowData insertRowOfKe = insertRow;
                        // InsertRows returns the inserted rows, and with a count of 1 First takes
                        // that single new row.
                        Phx.Components.Data.PatternData.State.IRowData addedRow = System.Linq.Enumerable.First(State.InsertRows(insertRow.RowIndex, 1, false, false, false));
                        if (takeOverTransportRacking)
                        {
                            // other version: addedRow.Set(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles, insertRowOfKe.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles).GetWriteable());
                        }
                        // other version (no such needle data kind here): insertRowOfKe.CopyNeedles(0, 0, State.NrOfNeedles, new Phx.Components.Data.PatternData.State.NeedleDataKind[] { Phx.Components.Data.PatternData.State.NeedleDataKind.NewYarnInsert }, Phx.Components.Data.PatternData.State.ConsiderRacking.None, addedRow);
                        // -1 marks the row as not yet numbered. UpdateVisualRowNumbers below
                        // assigns its real number.
                        addedRow.VisualRowNumber = -1;
                        // Counts the new rows so that the renumbering window after the loop can be
                        // widened by that amount.
                        insertedRowCount++;
                        // The new row takes the outside-form information of the anchor row.
                        sharedMethods.CopyOutsideFormInformation(rangeInfo.Row, addedRow, false, -1);

                        var info = new ProcessUnitInsertJacquardTransition.InsertInfo();
                        // Links the template row with the same index in keTransition to the
                        // pattern row. The closing loop uses this pair to copy control data.
                        info.RowOfKe = keTransition.StateData.GetRowByIndex(defRow.RowIndex);
                        info.RowOfPattern = addedRow;
                        info.YcDefinitionColorIndex = transitionColor.Item1;
                        info.DesignColorIndex = transitionColor.Item2;
                        info.PosFrom = rangeInfo.PosFrom;
                        info.PosTo = rangeInfo.PosTo;
                        info.IsInserted = true;
                        insertRanges.Add(info);
                    }
                    else if (insertedNetCount < rows.Count)
                    {
                        // A Start or End row overwrites rows[insertedNetCount]. When that index
                        // has passed rows.Count, the template row is skipped and no entry is
                        // added.
                        var info = new ProcessUnitInsertJacquardTransition.InsertInfo();
                        info.RowOfKe = keTransition.StateData.GetRowByIndex(defRow.RowIndex);
                        info.RowOfPattern = rows[insertedNetCount];
                        info.YcDefinitionColorIndex = transitionColor.Item1;
                        info.DesignColorIndex = transitionColor.Item2;
                        info.PosFrom = rangeInfo.PosFrom;
                        info.PosTo = rangeInfo.PosTo;
                        info.IsInserted = true;
                        insertRanges.Add(info);
                    }
                    insertedNetCount++;
                }

                // Renumbering and transfer recalculation run only when new rows were actually
                // inserted.
                if (insertedRowCount > 0)
                {
                    // The window starts one row above the inserted rows. With insertRow.RowIndex
                    // 10 and 2 rows inserted, updateFrom is 7 and updateTo is 11. With index 1 and
                    // 2 rows inserted, the value -2 is clamped to 0.
                    int updateFrom = insertRow.RowIndex - insertedRowCount - 1;
                    updateFrom = Math.Max(0, updateFrom);
                    int updateTo = insertRow.RowIndex + 1;
                    // Renumbering from updateFrom gives the rows marked -1 their real visual
                    // numbers.
                    State.UpdateVisualRowNumbers(updateFrom);
                    // A new calculation instance is taken from the factory each time. Init must be
                    // called before Start so that it works on this State.
                    var autoTransferCalculations = DependencyInjectionFactory.GetInstance<IProcessUnitAutomaticTransferCalculation>();
                    autoTransferCalculations.Init(State);
                    autoTransferCalculations.Start(updateFrom, updateTo);
                }
            }
            else
            {
                // Above the row, the edge colour is taken with true. There is no row-count check
                // and no overlap check here, so missing overwrite rows only cause later Start and
                // End rows to go unrecorded.
                transitionColor = colorKeyTransition.Key == 0 ? GetColorFromRowEdge(rangeInfo, true) : GetYcDefinitionColorFromVisualRow(rangeInfo.Row, colorKeyTransition);
                System.Collections.Generic.List<Phx.Components.Data.PatternData.State.IRowData> rows = GetRowsForOverwrite(rangeInfo, nrOfRequiredTransitionRows);
                // Reversing the list makes the template rows be matched from the last one first,
                // so the block is built upward from the anchor row.
                transitionRows.Reverse();
                bool takeOverTransportRacking = false;
                if (rangeInfo.Row.RowIndex + 1 < State.NrOfRows)
                {
                    Phx.Components.Data.PatternData.State.IRowData rowOfPattern = State.GetRowByIndex(rangeInfo.Row.RowIndex);
                    Phx.Components.Data.PatternData.State.IRowData rowOfPatternAbove = State.GetRowByIndex(rangeInfo.Row.RowIndex + 1);

                    // other version (its transport racking cycles; no such control data kind here): the rows never take over transport racking.
                    // Phx.Components.Data.PatternData.State.IControlDataCycles transportRackingCyclesRaw = rowOfPattern.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles);
                    // Phx.Components.Data.PatternData.State.IControlDataCycles transportRackingCyclesRawAbove = rowOfPatternAbove.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles);
                    // takeOverTransportRacking = transportRackingCyclesRaw.Count() > 0 && transportRackingCyclesRaw.Keys.SequenceEqual(transportRackingCyclesRawAbove.Keys);
                }
                int insertedNetCount = 0;
                foreach (Phx.Components.Data.PatternData.State.KeTile.RowData defRow in transitionRows)
                {
                    if (defRow.SymbolId == Phx.Components.Data.PatternData.State.SymbolId.DoubleBedLeftTransitionSingle)
                    {
                        Phx.Components.Data.PatternData.State.IRowData tmp = State.GetRowByIndex(rangeInfo.Row.RowIndex);
                        // Every Single row is inserted at the anchor's index, with true as the
                        // third argument, unlike the below branch. No visual renumbering or
                        // transfer recalculation follows in this branch.
                        Phx.Components.Data.PatternData.State.IRowData addedRow = System.Linq.Enumerable.First(State.InsertRows(rangeInfo.Row.RowIndex, 1, true, false, false));
                        // other version (no such needle data kind here): tmp.CopyNeedles(0, 0, State.NrOfNeedles, new Phx.Components.Data.PatternData.State.NeedleDataKind[] { Phx.Components.Data.PatternData.State.NeedleDataKind.NewYarnInsert }, Phx.Components.Data.PatternData.State.ConsiderRacking.None, addedRow);
                        if (takeOverTransportRacking)
                        {
                            // other version: addedRow.Set(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles, tmp.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.TransportRackingCycles).GetWriteable());
                        }
                        // The new row takes the anchor row's outside-form information, as in the
                        // below branch.
                        sharedMethods.CopyOutsideFormInformation(rangeInfo.Row, addedRow, false, -1);

                        var info = new ProcessUnitInsertJacquardTransition.InsertInfo();
                        info.RowOfKe = keTransition.StateData.GetRowByIndex(defRow.RowIndex);
                        info.RowOfPattern = addedRow;
                        info.YcDefinitionColorIndex = transitionColor.Item1;
                        info.DesignColorIndex = transitionColor.Item2;
                        info.PosFrom = rangeInfo.PosFrom;
                        info.PosTo = rangeInfo.PosTo;
                        info.IsInserted = true;
                        insertRanges.Add(info);
                    }
                    else if (insertedNetCount < rows.Count)
                    {
                        var info = new ProcessUnitInsertJacquardTransition.InsertInfo();
                        info.RowOfKe = keTransition.StateData.GetRowByIndex(defRow.RowIndex);
                        // The Start and End rows take overwrite rows in the reversed template
                        // order. The same index rule as below applies.
                        info.RowOfPattern = rows[insertedNetCount];
                        info.YcDefinitionColorIndex = transitionColor.Item1;
                        info.DesignColorIndex = transitionColor.Item2;
                        info.PosFrom = rangeInfo.PosFrom;
                        info.PosTo = rangeInfo.PosTo;
                        info.IsInserted = true;
                        insertRanges.Add(info);
                    }
                    insertedNetCount++;
                }
            }

            // Only these needle kinds are copied from the template into the pattern (other version:
            // none of them is a kind here, so the needle copies below are commented out).
            // Phx.Components.Data.PatternData.State.NeedleDataKind needleInsertKinds = Phx.Components.Data.PatternData.State.NeedleDataKind.CountingNr | Phx.Components.Data.PatternData.State.NeedleDataKind.NormalStitch | Phx.Components.Data.PatternData.State.NeedleDataKind.CourseEnd | Phx.Components.Data.PatternData.State.NeedleDataKind.LeftNeedle;
            Phx.Components.Data.PatternData.State.ControlDataKind[] copyControlDataKinds = ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.SplitRow, true);
            // Takes the first repeat range whose symbol is not TransferGatherInfinite; its Span is
            // the template needle width. First throws InvalidOperationException if the tile has no
            // such range.
            Phx.Components.Data.PatternData.State.RepeatRowRange transferRange = System.Linq.Enumerable.First(tile.RepeatRowRanges, e => e.Symbol != Phx.Components.Data.PatternData.State.SymbolId.TransferGatherInfinite);
            var startPos = new Phx.Components.Data.Position<int>(0, 0);
            var endPos = new Phx.Components.Data.Position<int>(0, 0);
            // Measured on the anchor row after any insertion. The check against -1 below treats
            // that value as no net needle found.
            int leftNeedlePos = GetFirstNetNeedlePosOfRange(rangeInfo.Row, rangeInfo.PosFrom, rangeInfo.PosTo);
            // Handles each template-to-pattern pairing recorded above, whether the pattern row was
            // inserted or overwritten.
            foreach (var range in insertRanges)
            {
                // The Y coordinates are the template row index and the pattern row index, which
                // InsertControlDataTo reads.
                startPos.Y = range.RowOfKe.RowIndex;
                endPos.Y = range.RowOfPattern.RowIndex;
                int addedNeedles = 0;
                // If the first net needle lies right of PosFrom, the gap is taken from the right
                // end of the template span. With PosFrom 10, leftNeedlePos 13 and a span with
                // Start 4 and Count 6, addedNeedles is 3 and startPos.X is 7.
                if (leftNeedlePos > -1 && leftNeedlePos > rangeInfo.PosFrom)
                {
                    addedNeedles = leftNeedlePos - rangeInfo.PosFrom;
                    startPos.X = transferRange.Span.Start + transferRange.Span.Count - addedNeedles;
                    endPos.X = rangeInfo.PosFrom;
                    // other version (needleInsertKinds): keInsert.InsertTo(keTransition.StateData, State, startPos, endPos, addedNeedles, 1, needleInsertKinds, false, false, Phx.Components.Data.PatternData.EdgingType.Exact, false);
                }
                // Continuing the example with PosTo 29: insertPosFrom is 13 and the total is 17.
                // That gives 2 whole repeats of 6 needles and 5 remaining needles.
                int insertPosFrom = rangeInfo.PosFrom + addedNeedles;
                int totalNeedlesToInsert = rangeInfo.PosTo - insertPosFrom + 1;
                int wholeTimeInserts = totalNeedlesToInsert / transferRange.Span.Count;
                int remainingNeedles = totalNeedlesToInsert % transferRange.Span.Count;
                startPos.X = transferRange.Span.Start;
                endPos.X = insertPosFrom;
                // other version (needleInsertKinds): keInsert.InsertTo(keTransition.StateData, State, startPos, endPos, transferRange.Span.Count, wholeTimeInserts, needleInsertKinds, false, false, Phx.Components.Data.PatternData.EdgingType.Exact, false);
                if (remainingNeedles > 0)
                {
                    //add remaining needles
                    startPos.X = transferRange.Span.Start;
                    // The remaining needles end flush at PosTo. In the example they start at 29 -
                    // 5 + 1 = 25, right after the two whole repeats that cover 13..24.
                    endPos.X = rangeInfo.PosTo - remainingNeedles + 1;
                    // other version (needleInsertKinds): keInsert.InsertTo(keTransition.StateData, State, startPos, endPos, remainingNeedles, 1, needleInsertKinds, false, false, Phx.Components.Data.PatternData.EdgingType.Exact, false);
                }

                // Copies the SplitRow control-data kinds from the template row to the pattern row.
                keInsert.InsertControlDataTo(keTransition.StateData, State, startPos.Y, endPos.Y, copyControlDataKinds, true, true, false, false);

                // Only knit rows are recoloured. The whole PosFrom..PosTo range gets the block
                // colour, including needles filled from the left gap.
                if (range.RowOfPattern.IsKnitRow == true)
                {
                    //always replace colors in whole transition to get all inlays in the right color
                    SetColorToRange(range.RowOfPattern, rangeInfo.PosFrom, rangeInfo.PosTo, transitionColor, true);
                }
            }
        }
    }
}
