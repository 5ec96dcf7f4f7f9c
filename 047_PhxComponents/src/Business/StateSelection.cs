/*
 * Removes the selected rows and columns of a pattern state, then re-derives the data that depends
 * on them. Which parts run is chosen by the removal kind flags. When a design state has a
 * finishing state with a pending form, the removed indices are grouped into runs of consecutive
 * indices, and the finishing state business moves its data for each run before the state itself
 * removes the rows or needles. Jacquard keys gathered along the way, from the removed columns
 * onward, the remaining rows and the selected cells, are checked for design and pattern element
 * states. Afterwards, module states have their design symbols determined, and color arrangement
 * rows get float fills on free positions of complete columns.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;
    using Phx.Extensions;

    /// <summary>
    /// Provides technical functions with respect to a pattern state's selected area.
    /// </summary>
    [UsedImplicitly]
    internal partial class StateSelection : IStateSelection
    {
        /// <summary>
        /// Returns false only when racking forbids removing a selected column, and otherwise true.
        /// A false return leaves any rows already removed by this call removed, and it skips the
        /// cell reset, the selection clear, the jacquard check and the symbol update.
        /// </summary>
        private static bool RemoveSelectionContent([NotNull] IStateDataBase stateData, bool doClearSelection, bool doResetSelectionData = true, bool considerRacking = false, RemoveSelectionRangeKind removeKind = RemoveSelectionRangeKind.All, bool doDetermineControlDataToDesignRow = false)
        {
            // Gathers unflagged jacquard keys from every step that touches needle data; the set is
            // handed to CheckAndUpdateJacquards near the end.
            var jacKeysToCheck = new HashSet<Key16>();

            // Row and column removal runs only when some row or column is selected; the cell,
            // clear, jacquard and symbol steps further down run either way.
            if (stateData.Rows.Any(a => a.IsRowSelected) || stateData.Columns.Any(a => a.IsColumnSelected))
            {
                // The anchor comes from the first pending form of the finishing state's single
                // pattern. For a state that is not a design state, or one with no pending form,
                // both anchors stay null and no finishing-state moves are made.
                var finishingStateData = (stateData as IDesignStateData)?.FinishingState;
                var rowOfAnchor = finishingStateData?.SinglePattern.PendingForms.FirstOrDefault()?.RowOfAnchor;
                var columnOfAnchor = finishingStateData?.SinglePattern.PendingForms.FirstOrDefault()?.ColumnOfAnchor;
                
                if (removeKind.HasFlag(RemoveSelectionRangeKind.Rows))
                {
                    // When every row is selected, one row is spared so the state keeps a row. In a
                    // Technic state the spared row is the first technical one, and First throws if
                    // no selected row is technical; in any other state it is the first selected
                    // row.
                    var rowsToDelete = stateData.Rows.Where(a => a.IsRowSelected).ToList();
                    if (stateData.Rows.All(a => a.IsRowSelected))
                    {
                        if (stateData.StateKind == StateKind.Technic)
                        {
                            var row = rowsToDelete.First(a => a.IsTechnicalRow);
                            rowsToDelete.RemoveAt(rowsToDelete.IndexOf(row));
                        }
                        else
                        {
                            rowsToDelete.RemoveAt(0);
                        }
                    }
                    else
                    {
                        // other version (its knit and tubular module types are not this version's):
                        // if (stateData is IModuleStateData { Module: { ModuleType: ModuleTypes.Knit or ModuleTypes.Tubular } })
                        // {
                        //     // A knit or tubular module must keep at least one technical row. If
                        //     // the selection covers every technical row, the first selected
                        //     // technical row is spared.
                        //     if (!stateData.Rows.Except(rowsToDelete).Any(a => a.IsTechnicalRow))
                        //     {
                        //         var row = rowsToDelete.First(a => a.IsTechnicalRow);
                        //         rowsToDelete.RemoveAt(rowsToDelete.IndexOf(row));
                        //     }
                        // }

                        if (stateData is IColorArrangementStateData colorArrangementStateData && colorArrangementStateData.Rows.Where(a => !a.IsRepeatRow() && !a.IsSearchRow() && !a.IsAlternativeExcessWidthRow()).ToArray().All(a => rowsToDelete.Contains(a)))
                        {
                            // In a color arrangement state, if the selection covers every row that
                            // is not a repeat, search or alternative excess width row, the first
                            // selected row is spared.
                            rowsToDelete.RemoveAt(0);
                        }
                    }

                    // Sparing a row can empty the list; for example, one selected row out of one
                    // leaves nothing to remove, and the finishing state is not touched.
                    if (rowsToDelete.Any())
                    {
                        if (finishingStateData != null && rowOfAnchor != null)
                        {
                            var finishingStateBusiness = DependencyInjectionFactory.GetInstance<IFinishingStateBusiness>();

                            // Rows are split at the anchor row: those at or above its RowIndex go
                            // first, in ascending runs, and those below it go in descending runs.
                            var remainingRows = rowsToDelete.Where(row => row.RowIndex >= rowOfAnchor.RowIndex).ToArray();
                            var rowsBelowAnchor = rowsToDelete.Where(row => row.RowIndex < rowOfAnchor.RowIndex).ToArray();

                            if (remainingRows.Any())
                            {
                                var rangeList = new List<(int start, int length)>();
                                var rowIndices = remainingRows.OrderBy(a => a.RowIndex).Select(a => a.RowIndex);

                                // A start of -1 marks that no run has begun. For example, indices
                                // 3, 4, 5, 8, 9 give (3,3) when 8 breaks the run, because 3+3 is 6
                                // and not 8; then (8,2) is added after the loop.
                                var range = (start: -1, length: -1);

                                foreach (var index in rowIndices)
                                {
                                    if (range.start == -1)
                                    {
                                        // first index
                                        range.start = index;
                                        range.length = 1;
                                    }
                                    else if (range.start + range.length == index)
                                    {
                                        // is consecutive
                                        range.length++;
                                    }
                                    else
                                    {
                                        // add consecutive range and start new one
                                        rangeList.Add(range);
                                        range = (start: index, length: 1);
                                    }
                                }

                                // add last range
                                rangeList.Add(range);

                                // One move call is made per run, so the finishing state business
                                // receives each block of consecutive rows as a start and a length.
                                foreach (var rangeTuple in rangeList)
                                {
                                    finishingStateBusiness.MoveRowsInFinishingStateBeforeRemovingRows(finishingStateData, rangeTuple.start, rangeTuple.length);
                                }
                            }

                            if (rowsBelowAnchor.Any())
                            {
                                var rangeList = new List<(int start, int length)>();
                                var rowIndices = rowsBelowAnchor.OrderBy(a => a.RowIndex).Select(a => a.RowIndex);

                                var range = (start: -1, length: -1);

                                foreach (var index in rowIndices)
                                {
                                    if (range.start == -1)
                                    {
                                        // first index
                                        range.start = index;
                                        range.length = 1;
                                    }
                                    else if (range.start + range.length == index)
                                    {
                                        // is consecutive
                                        range.length++;
                                    }
                                    else
                                    {
                                        // add consecutive range and start new one
                                        rangeList.Add(range);
                                        range = (start: index, length: 1);
                                    }
                                }

                                // add last range
                                rangeList.Add(range);

                                // reverse, because we need to start with the last range
                                rangeList.Reverse();

                                foreach (var rangeTuple in rangeList)
                                {
                                    finishingStateBusiness.MoveRowsInFinishingStateBeforeRemovingRows(finishingStateData, rangeTuple.start, rangeTuple.length);
                                }
                            }
                        }

                        // Rows are removed only after every finishing-state move, so the indices
                        // passed to those moves are the ones the rows had before this removal.
                        stateData.RemoveRows(rowsToDelete);
                    }
                }

                if (removeKind.HasFlag(RemoveSelectionRangeKind.Columns))
                {
                    // As with rows, selecting every column spares the first selected column.
                    var columnsToDelete = stateData.Columns.Where(a => a.IsColumnSelected).ToList();
                    if (stateData.Columns.All(a => a.IsColumnSelected))
                    {
                        columnsToDelete.RemoveAt(0);
                    }

                    if (stateData is IColorArrangementStateData)
                    {
                        // In a color arrangement state the first and last columns are never
                        // removed. Their column selection flag is cleared too, and List.Remove
                        // does nothing if a column was not in the list.
                        columnsToDelete.Remove(stateData.Columns.FirstOrDefault());
                        columnsToDelete.Remove(stateData.Columns.LastOrDefault());

                        stateData.Columns.First().IsColumnSelected = false;
                        stateData.Columns.Last().IsColumnSelected = false;
                    }

                    if (columnsToDelete.Any())
                    {
                        // With considerRacking, the removal is refused if any selected column lies
                        // in a range that some row's rear racking reaches.
                        var abort = false;
                        if (considerRacking)
                        {
                            foreach (var column in columnsToDelete)
                            {
                                // ColumnNumber is taken as one-based here, so column number 1
                                // gives index 0.
                                var columnIndex = column.ColumnNumber - 1;
                                foreach (var row in stateData.Rows)
                                {
                                    var rackingRearValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
                                    // A positive rear racking value r blocks indices below r; for
                                    // example, r = 2 blocks indices 0 and 1.
                                    if (rackingRearValue > 0 && columnIndex < rackingRearValue)
                                    {
                                        abort = true;
                                        // The break leaves only the row loop; the column loop
                                        // keeps going, but abort stays true.
                                        break;
                                    }

                                    // A negative rear racking value r blocks the last -r needles;
                                    // for example, with 100 needles and r = -3, indices 97 to 99
                                    // are blocked.
                                    if (rackingRearValue < 0 && columnIndex >= stateData.NrOfNeedles + rackingRearValue)
                                    {
                                        abort = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (abort)
                        {
                            // report that we abort here
                            return false;
                        }

                        if (finishingStateData != null && columnOfAnchor != null)
                        {
                            var finishingStateBusiness = DependencyInjectionFactory.GetInstance<IFinishingStateBusiness>();
                            // Columns are split at the anchor's ColumnIndex: those at or above it
                            // go into columnsLeftOfAnchor and are moved in ascending runs; those
                            // below it go into columnsRightOfAnchor and are moved in descending
                            // runs.
                            var columnsLeftOfAnchor = columnsToDelete.Where(column => column.ColumnIndex >= columnOfAnchor.ColumnIndex).ToArray();
                            var columnsRightOfAnchor = columnsToDelete.Where(column => column.ColumnIndex < columnOfAnchor.ColumnIndex).ToArray();

                            if (columnsLeftOfAnchor.Any())
                            {
                                var rangeList = new List<(int start, int length)>();
                                var columnIndices = columnsLeftOfAnchor.OrderBy(a => a.ColumnIndex).Select(a => a.ColumnIndex);

                                // Same run grouping as for rows; for example, column indices 10,
                                // 11, 14 give (10,2) and (14,1).
                                var range = (start: -1, length: -1);

                                foreach (var index in columnIndices)
                                {
                                    if (range.start == -1)
                                    {
                                        // first index
                                        range.start = index;
                                        range.length = 1;
                                    }
                                    else if (range.start + range.length == index)
                                    {
                                        // is consecutive
                                        range.length++;
                                    }
                                    else
                                    {
                                        // add consecutive range and start new one
                                        rangeList.Add(range);
                                        range = (start: index, length: 1);
                                    }
                                }

                                // add last range
                                rangeList.Add(range);

                                foreach (var rangeTuple in rangeList)
                                {
                                    // Each run of columns is passed as a start and a length,
                                    // before RemoveNeedles shifts the needle data.
                                    finishingStateBusiness.MoveNeedleDataInFinishingStateBeforeRemovingNeedles(finishingStateData, rangeTuple.start, rangeTuple.length);
                                }
                            }

                            if (columnsRightOfAnchor.Any())
                            {
                                var rangeList = new List<(int start, int length)>();
                                var columnIndices = columnsRightOfAnchor.OrderBy(a => a.ColumnIndex).Select(a => a.ColumnIndex);

                                var range = (start: -1, length: -1);

                                foreach (var index in columnIndices)
                                {
                                    if (range.start == -1)
                                    {
                                        // first index
                                        range.start = index;
                                        range.length = 1;
                                    }
                                    else if (range.start + range.length == index)
                                    {
                                        // is consecutive
                                        range.length++;
                                    }
                                    else
                                    {
                                        // add consecutive range and start new one
                                        rangeList.Add(range);
                                        range = (start: index, length: 1);
                                    }
                                }

                                // add last range
                                rangeList.Add(range);

                                // reverse, because we need to start with the last range
                                rangeList.Reverse();

                                foreach (var rangeTuple in rangeList)
                                {
                                    finishingStateBusiness.MoveNeedleDataInFinishingStateBeforeRemovingNeedles(finishingStateData, rangeTuple.start, rangeTuple.length);
                                }
                            }
                        }

                        // The first column in the list sets where the scan starts, and the scan
                        // reaches to the last needle. For example, with 100 needles and first
                        // column number 41, the index is 40 and the width is 60, so needles 40 to
                        // 99 of each row are read.
                        var columnIndexFirst = columnsToDelete.First().ColumnNumber - 1;
                        var columnWidth = stateData.NrOfNeedles - columnIndexFirst;

                        // Holds one jacquard key array per row, not one per column, despite the
                        // name.
                        var activeJacquardPerColumn = stateData.Rows.Select(a => a.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)).ToArray();

                        // Keys with net needles
                        var jacKeysWithNetNeedles = new HashSet<JKey16>();
                        // Each row's keys from the first removed column to the end are merged into
                        // one set, so every key that sits on a removed or shifted needle is
                        // recorded.
                        foreach (var jacKeyRow in activeJacquardPerColumn)
                        {
                            ((IEnumerable<JKey16>)jacKeyRow).Skip(columnIndexFirst).Take(columnWidth).ToHashSet().ForEach(a =>
                            {
                                jacKeysWithNetNeedles.Add(a);
                            });
                        }

                        jacKeysWithNetNeedles.ForEach(a =>
                        {
                            // Only the unflagged form of each key is recorded, so keys that differ
                            // only in their flags are checked once.
                            jacKeysToCheck.Add(a.UnFlaggedKey);
                        });

                        // The keys are read before this call because it changes the needle data
                        // they come from.
                        stateData.RemoveNeedles(columnsToDelete, considerRacking);
                    }
                }
                
                // Assure that there are no long knots left
                jacKeysToCheck.UnionWith(stateData.Rows.SelectMany(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Select(jacKey => jacKey.UnFlaggedKey)));
            }

            // Cell-level cleanup runs only when the Cells flag is set and doResetSelectionData is
            // true.
            if (removeKind.HasFlag(RemoveSelectionRangeKind.Cells))
            {
                // The jacquard keys of selected rows and of selected cells are recorded
                // before the reset clears those flags.
                if (doResetSelectionData)
                {
                    stateData
                        .Rows
                        .Where(a => a.IsRowSelected || a.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Contains(SelectionKind.Selection))
                        .Select(a => a.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey))
                        .ToArray()
                        .ForEach(a => a.Occurrences.ForEach(jacKey => jacKeysToCheck.Add(jacKey.UnFlaggedKey)));

                    if (stateData is IColorArrangementStateData CAState)
                    {
                        foreach (var row in CAState.Rows)
                        {
                            // GetWriteable gives an array that is edited and then stored back with
                            // row.Set.
                            var selection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
                            // Only the selection flag is cleared on the first and last needle; every
                            // other selection flag there is kept. This matches the outer columns
                            // that were excluded from removal above.
                            selection[0] = (SelectionKind)((int)selection[0] & ~((int)SelectionKind.Selection));
                            selection[selection.Length - 1] = (SelectionKind)((int)selection[selection.Length - 1] & ~((int)SelectionKind.Selection));
                            row.Set(NeedleDataKind.Selection, selection);
                        }
                    }

                    // The reset comes after the keys of selected rows and cells have been read,
                    // because the Where filter above depends on those selection flags.
                    stateData.ResetSelectionData(considerRacking);
                }
            }

            if (doClearSelection)
            {
                // Clearing the selection does not depend on removeKind, so it also runs when no
                // removal flags are given.
                stateData.ClearSelection();
            }

            // The empty key is dropped so it is never passed to the jacquard check.
            jacKeysToCheck.Remove(Key16.Empty);

            // Design and pattern element states both run the same check, differing only in how the
            // helper is initialized; for any other state kind the gathered keys go unused.
            if (stateData is IDesignStateData designStateData)
            {
                var createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
                createDesignJacquard.Init(designStateData);
                createDesignJacquard.CheckAndUpdateJacquards(jacKeysToCheck, true);
            }
            else if (stateData is IPatternElementStateData patternElementStateData)
            {
                var createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
                createDesignJacquard.Init(patternElementStateData);
                createDesignJacquard.CheckAndUpdateJacquards(jacKeysToCheck, true);
            }

            // The symbol helper is obtained for every state kind, but it is used only for module
            // states.
            var determineDesignSymbols = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
            {
                if (stateData is IModuleStateData moduleStateData)
                {
                    // Module must be assigned before Determine is called, because it tells the
                    // helper which module to work on.
                    determineDesignSymbols.Module = moduleStateData.Module;
                    determineDesignSymbols.Determine(false, doDetermineControlDataToDesignRow);
                }

                if (stateData is IColorArrangementStateData colorArrangementStateData)
                {
                    // The column infos are indexed by needle position and must be at least as long
                    // as each row's needle action arrays.
                    var caSegments = DependencyInjectionFactory.GetInstance<ICASegments>();
                    caSegments.Init(colorArrangementStateData.ColorArrangement);
                    var completeColorColumnInfos = caSegments.GetCompleteColorColumnInfos();
                    var completeReferenceColumnInfos = caSegments.GetCompleteReferenceColumnInfos();
                    foreach (var row in colorArrangementStateData.Rows)
                    {
                        var needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                        var symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                        bool adapted = false;

                        // Tracks the closest complete reference column at or left of c; it stays
                        // -1 until the first one is found.
                        int lastReferenceColumnOnIndex = -1;
                        for (int c = 0; c < needleActionFront.Length; c++)
                        {
                            bool completeReferenceColumninfo = completeReferenceColumnInfos[c];
                            bool completeColorColumninfo = completeColorColumnInfos[c];

                            if (completeReferenceColumninfo)
                            {
                                lastReferenceColumnOnIndex = c;
                            }

                            // A position counts as free only when both needle actions are
                            // undefined and it has no color symbol.
                            bool freePosition = needleActionFront[c] == NeedleActionId.Undefined && needleActionRear[c] == NeedleActionId.Undefined && symbolId[c] == SymbolId.NoColor;
                            // This reads symbolId after any earlier changes in this row. A free
                            // reference column set to Transfer at a lower c therefore makes later
                            // free, complete color columns pass this test.
                            bool lastReferenceColumnIsTransfer = lastReferenceColumnOnIndex >= 0 && symbolId[lastReferenceColumnOnIndex] == SymbolId.Transfer;

                            // Example: the reference column at 1 is free, so it gets Transfer;
                            // color column 3 is free and complete, so it gets RYNotWork. A column
                            // that is both reference and color, and free, reads its own NoColor
                            // here, fails, and gets Transfer below.
                            if (completeColorColumninfo && freePosition && lastReferenceColumnIsTransfer)
                            {
                                needleActionFront[c] = NeedleActionId.Float;
                                needleActionRear[c] = NeedleActionId.Float;
                                symbolId[c] = SymbolId.RYNotWork;
                                adapted = true;
                                // continue keeps a column that has just become RYNotWork from
                                // being overwritten by the reference rule.
                                continue;
                            }

                            if (completeReferenceColumninfo && freePosition)
                            {
                                needleActionFront[c] = NeedleActionId.Float;
                                needleActionRear[c] = NeedleActionId.Float;
                                symbolId[c] = SymbolId.Transfer;
                                adapted = true;
                            }
                        }

                        // The arrays are stored back only when some position changed, so rows left
                        // untouched are not rewritten.
                        if (adapted)
                        {
                            row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                            row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                            row.Set(NeedleDataKind.SymbolId, symbolId);
                        }
                    }
                }

                // The only true return, reached after every step has run.
                return true;
            }
        }
    }
}
