/*
 * Finds where a pattern's state data matches search constraints and marks those hits as
 * SearchResult selections on the target state data. UpdateSearchResult builds a per-row,
 * per-needle bit grid for one constraint and stores it in ResultPositions. It gets that grid from
 * FindPatternElement, from a direct scan of knitting element keys and offsets, or from a text
 * query run by searchQueryParser, then may invert it and mask it to the user's selection.
 * UpdateSearchHits then rebuilds needle and control data marks from CreateSearchResult. Values are
 * read from SearchSourceStateData and selections from SearchTargetStateData, both by the same row
 * index, within the inclusive range SearchRowIndexFrom to SearchRowIndexTo.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Windows;
    using BuildingBlocks;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Point = System.Windows.Point;

    /// <summary>
    /// Do the search and search results
    /// </summary>
    internal partial class SearchAndReplace : ISearchAndReplace
    {
        #region METHODS

        /// <summary>
        /// Search for control data
        /// </summary>
        /// <param name="controlDataKind">control data kind</param>
        /// <param name="controlDataValue">control data value</param>
        /// <param name="invers">invert search result</param>
        /// <param name="isDeleteControlData">deleting control data</param>
        /// <returns>
        /// list of row data, that contains control data with source value or not
        /// </returns>
        private List<IRowData> SearchForControlData(ControlDataKind controlDataKind, IControlDataBase controlDataValue, bool invers, bool isDeleteControlData)
        {
            // Hits are collected in ascending row index order. Values come from the source state
            // data, but the selection test uses the target state data row with the same index.
            var rowsWithControlData = new List<IRowData>();

            // In colour arrangement state data, search rows, repeat rows and alternative excess
            // width rows are kept out of the hit list below. They are not filtered in the
            // inversion loop, so with invers they end up in the inverted result.
            bool isColorArrangementStateData = this.SearchSourceStateData is IColorArrangementStateData;

            // The bound SearchRowIndexTo + 1 makes the range inclusive. For example, From 2 and To
            // 4 visits rows 2, 3 and 4, and From greater than To visits none.
            for (int rowIndex = this.CurrentStatus.SearchRowIndexFrom; rowIndex < this.CurrentStatus.SearchRowIndexTo + 1; rowIndex++)
            {
                IRowData searchCdRow = this.SearchSourceStateData.GetRowByIndex(rowIndex);

                // Without SearchInSelection every row passes. With it, only rows whose target row
                // holds a selection for this control data kind are compared.
                var searchInSelection = this.CurrentStatus.SearchInSelection ? SearchAndReplaceUtilities.ContainsAnySelection(this.SearchTargetStateData.GetRowByIndex(rowIndex), controlDataKind) : true;

                // The comparison gets the searched value, the row's value or default, whether the
                // row still holds the default, and the delete flag; the matching rule itself lives
                // in SearchAndReplaceUtilities.
                if (searchInSelection && SearchAndReplaceUtilities.CompareControlData(controlDataValue, searchCdRow.GetOrDefault(controlDataKind), searchCdRow.IsDefault(controlDataKind), isDeleteControlData))
                {
                    // The three nested checks only matter for colour arrangement state data; for
                    // any other state data every matching row is added.
                    if (!(isColorArrangementStateData && searchCdRow.IsSearchRow()))
                    {
                        if (!(isColorArrangementStateData && searchCdRow.IsRepeatRow()))
                        {
                            if (!(isColorArrangementStateData && searchCdRow.IsAlternativeExcessWidthRow()))
                            {
                                rowsWithControlData.Add(searchCdRow);
                            }
                        }
                    }
                }
            }

            // Invert search results
            if (invers)
            {
                // The inversion universe is every row in the range, narrowed by the same selection
                // test, regardless of whether the row matched.
                var searchRows = new List<IRowData>();

                for (int rowIndex = this.CurrentStatus.SearchRowIndexFrom; rowIndex < this.CurrentStatus.SearchRowIndexTo + 1; rowIndex++)
                {
                    var row = this.SearchSourceStateData.GetRowByIndex(rowIndex);

                    if (this.CurrentStatus.SearchInSelection)
                    {
                        if (SearchAndReplaceUtilities.ContainsAnySelection(this.SearchTargetStateData.GetRowByIndex(rowIndex), controlDataKind))
                        {
                            searchRows.Add(row);
                        }
                    }
                    else
                    {
                        searchRows.Add(row);
                    }
                }

                // The inversion is a set difference that keeps range order. For example, with
                // range 0 to 4, hits {1, 3} and no selection, the result is rows 0, 2 and 4.
                // Contains is a linear search, so cost grows with rows times hits.
                rowsWithControlData = searchRows.Where(rowData => !rowsWithControlData.Contains(rowData)).ToList();
            }

            return rowsWithControlData;
        }

        /// <summary>
        /// Search for unmodified default row data
        /// </summary>
        /// <param name="controlDataKind">control data kind</param>
        /// <param name="controlDataValue">control data value</param>
        /// <param name="invers">invert search result</param>
        /// <returns>
        ///   <c>true</c> if default control data and source control data are the same otherwise <c>false</c>
        /// </returns>
        private bool SearchForDefaultControlData(ControlDataKind controlDataKind, IControlDataBase controlDataValue, bool invers)
        {
            // Default control data counts only in the document working area. Elsewhere the method
            // returns false, even when invers is set.
            if (this.WorkingArea == WorkingArea.Document)
            {
                // The searched value is compared with the source state data's default for this
                // kind. Both flags are false because a default is compared as a plain value and
                // never deleted.
                bool result = SearchAndReplaceUtilities.CompareControlData(controlDataValue, this.SearchSourceStateData.DefaultControlData.Get(controlDataKind), false, false);
                if (invers)
                {
                    result = !result;
                }

                return result;
            }

            return false;
        }

        /// <summary>
        /// Updates the search hit points dependent on the actual search result.
        /// </summary>
        private void UpdateSearchControlDataHitPoints()
        {
            // CreateSearchResult gives one BitArray per row, indexed by row index. A row is
            // treated as hit when any of its needle bits is set.
            var searchResults = CreateSearchResult();

            var stateData = this.SearchTargetStateData;

            // SearchResult control data marks are cleared on every row of the target, not just the
            // search range. This removes stale marks from earlier searches, even when the method
            // returns early below.
            for (int rowIndex = 0; rowIndex < stateData.NrOfRows; rowIndex++)
            {
                SearchAndReplaceUtilities.RemoveSearchResultSelectionFromRow(stateData.GetRowByIndex(rowIndex));
            }

            // A pattern element search leaves control data unmarked after the clearing above.
            if (this.CurrentStatus.IsPatternElementSearch)
            {
                return;
            }

            for (int rowIndex = 0; rowIndex < searchResults.Length; rowIndex++)
            {
                // Marking is per row. Every control data kind in SearchConstraintsControlData gets
                // the SearchResult mark on any row with a needle hit, not only the kinds that
                // matched.
                if (searchResults[rowIndex].Cast<bool>().Any(itm => itm))
                {
                    IRowData newSearchResultRow = stateData.GetRowByIndex(rowIndex);
                    // The result grid can be longer than the target's rows; GetRowByIndex
                    // returning null then skips the index.
                    if (newSearchResultRow != null)
                    {
                        foreach (var sourceData in this.CurrentStatus.SearchConstraintsControlData)
                        {
                            newSearchResultRow.SelectCd(sourceData.Kind, SelectionKind.SearchResult);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the search hits.
        /// </summary>
        private void UpdateSearchHits()
        {
            // Needle marks are rebuilt before control data marks, and each call builds its own
            // search result. The search position is refreshed next, and the transaction client is
            // updated last so it sees both sets of marks.
            this.UpdateSearchNeedleDataHitPoints();
            this.UpdateSearchControlDataHitPoints();

            this.SelectionHandler.UpdateSearchPosition();
            this.SearchTargetStateData.UpdateTransactionClient();
        }

        /// <summary>
        /// Updates the exchange hits.
        /// </summary>
        private void UpdateExchangeHits()
        {
            // Passing null to both exchange updates, then updating the transaction client, mirrors
            // the search path for exchange data.
            this.UpdateExchangeControlData(null);
            this.UpdateExchangeNeedleData(null);
            this.SearchTargetStateData.UpdateTransactionClient();
        }

        /// <summary>
        /// Updates the search hit points dependent on the actual search result.
        /// </summary>
        private void UpdateSearchNeedleDataHitPoints()
        {
            var searchResults = this.CreateSearchResult();

            var stateData = this.SearchTargetStateData;

            // Column numbers are 1-based, so subtracting 1 turns them into needle indexes into the
            // row arrays. Selected columns are applied to every row in the loop below.
            var orderedSearchColumns = stateData.Columns.Where(a => a.IsColumnSelected).Select(a => a.ColumnNumber - 1).ToArray();

            // A snapshot of the rows is iterated, while each row's selection is written back
            // through Set.
            foreach (IRowData row in stateData.Rows.ToList())
            {
                var rowIndex = row.RowIndex;

                // The SearchResult selection is edited in a writeable form and stored back with
                // Set at the end of each iteration.
                var rowSelection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.SelectionSearchResult).GetWriteable();

                // Only the SearchResult flag is set or cleared, through bitwise OR and AND NOT, so
                // other selection kinds stay as they are. For example, Selection | SearchResult
                // with SearchResult removed leaves Selection.
                if (searchResults.Length > rowIndex && searchResults[rowIndex].Cast<bool>().Contains(true))
                {
                    for (int i = 0; i < searchResults[rowIndex].Length; i++)
                    {
                        if (searchResults[rowIndex][i])
                        {
                            rowSelection[i] |= SelectionKind.SearchResult;
                        }
                        else
                        {
                            rowSelection[i] &= ~SelectionKind.SearchResult;
                        }
                    }
                }
                else
                {
                    // A row with no hits has SearchResult cleared on every needle. Rows with no
                    // entry in the result are left untouched here.
                    if (searchResults.Length > rowIndex)
                    {
                        for (int i = 0; i < searchResults[rowIndex].Length; i++)
                        {
                            rowSelection[i] &= ~SelectionKind.SearchResult;
                        }
                    }
                }

                // Selected columns are written again from the same result. This step indexes
                // searchResults[rowIndex] without a length check, so it relies on every row index
                // having an entry.
                foreach (var column in orderedSearchColumns)
                {
                    if (searchResults[rowIndex][column])
                    {
                        rowSelection[column] |= SelectionKind.SearchResult;
                    }
                    else
                    {
                        rowSelection[column] &= ~SelectionKind.SearchResult;
                    }
                }

                row.Set(NeedleDataKind.SelectionSearchResult, rowSelection);
            }
        }

        /// <summary>
        /// Find all knitting elements and updates the search result.
        /// </summary>
        /// <param name="searchConstraint">The search constraint, that contains sources.</param>
        /// <param name="shouldUpdateHitPoints">If the hit points should be updated <c>true</c>.</param>
        private void UpdateSearchResult(SearchConstraint searchConstraint, bool shouldUpdateHitPoints = true)
        {
            // Pattern elements are searched by FindPatternElement. The search cache in
            // CurrentStatus is reset after every assignment of ResultPositions in this method.
            if (searchConstraint.IsPatternElement)
            {
                searchConstraint.ResultPositions = this.FindPatternElement((SearchConstraintPatternElement)searchConstraint);
                CurrentStatus.Cache.ResetSearchCache();
            }
            else
            {
                // Any constraint that is not a pattern element must be a
                // SearchConstraintNeedleData; any other type makes this cast throw
                // InvalidCastException.
                var sourceData = (SearchConstraintNeedleData)searchConstraint;

                BitArray[] filteredSearchResult;

                var currentStateDataKind = sourceData.Kind;

                // prepare search command
                string searchCommand = this.BuildSearchCommand(currentStateDataKind, sourceData.ValueFront);

                // Processing KeModuleData
                if (sourceData.Kind == NeedleDataKind.KeKey)
                {
                    // For KeKey the query is built from the module's key instead of ValueFront.
                    // The query is only run when the source is expanded or technic state data;
                    // otherwise the direct scan below is used.
                    searchCommand = this.BuildSearchCommand(currentStateDataKind, sourceData.RegionizedModule.Key.Key);
                }

                var searchStateData = this.SearchSourceStateData;

                var searchStateDataIsAexp = searchStateData is IExpandedStateData;
                var searchStateDataIsTechnic = searchStateData is ITechnicStateData;

                // For KeKey on state data that is neither expanded nor technic, modules are found
                // by scanning keys and offsets directly instead of running a query.
                if (sourceData.Kind == NeedleDataKind.KeKey && !searchStateDataIsAexp && !searchStateDataIsTechnic)
                {
                    filteredSearchResult = this.CreateInitialBitArray(false);
                    // KnittingElementPositions is replaced on each run. It holds the (column, row)
                    // anchor cell of every accepted module.
                    sourceData.KnittingElementPositions = new List<Position<int>>();

                    var searchingModuleKey = sourceData.RegionizedModule.Key;
                    var searchingModuleSize = this.GetKnittingElementSize(false, false);

                    // A match must start at an anchor cell with these offsets. For a plain module
                    // that is (0, 0); for a valid repetition the X offset becomes 1 below.
                    var searchingModuleOffsetX = 0;
                    var searchingModuleOffsetY = 0;
                    var incrementStepSize = new Size(0, 0);
                    var isRepetition = false;

                    if (sourceData.RegionizedModule.MetaData.IsRepetition)
                    {
                        isRepetition = true;
                        // ActiveRegionKind is set on the host module before Init, so the
                        // repetition is built for the searched region. This assignment stays on
                        // the module after the search.
                        var actReg = PatternProjectData.ModuleCollection.GetModuleRegionHost(sourceData.RegionizedModule.Key.UnFlaggedKey);
                        var reps = DependencyInjectionFactory.GetInstance<IPatternElementRepetition>();

                        if (actReg != null)
                        {
                            actReg.Module.MetaData.ActiveRegionKind = sourceData.RegionizedModule.Key.ModuleRegionKind;
                            reps.Init(actReg.Module, true);

                            if (reps.HasValidRepetitions)
                            {
                                incrementStepSize = new Size(reps.IncreasingStepSize.Width, reps.IncreasingStepSize.Height);
                                // With valid repetitions, the block checked and marked is the
                                // repetition element's drawing size instead of the knitting
                                // element size.
                                searchingModuleSize = new Size(reps.RepetitionElementDrawingSize.Width, reps.RepetitionElementDrawingSize.Height);

                                searchingModuleOffsetX = 1;

                                switch (reps.RepetitionType)
                                {
                                    case RepetitionType.Simply:
                                        break;
                                    case RepetitionType.SimplyAran:
                                        break;
                                    case RepetitionType.ComplexAran:
                                        break;
                                }
                            }
                        }
                    }

                    // Same inclusive row range as in the control data search.
                    for (int rowIndex = this.CurrentStatus.SearchRowIndexFrom; rowIndex <= this.CurrentStatus.SearchRowIndexTo; rowIndex++)
                    {
                        var searchRow = searchStateData.GetRowByIndex(rowIndex);
                        // The KeKey row data holds one key per needle. A needle is a candidate
                        // when its Key equals the searched module's Key.
                        var rowKey = searchRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

                        for (int columnIndex = 0; columnIndex < searchStateData.NrOfNeedles; columnIndex++)
                        {
                            if (rowKey[columnIndex].Key == searchingModuleKey.Key)
                            {
                                var offSetY = searchRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                                var offSetX = searchRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);

                                var valid = false;

                                // A candidate becomes an anchor only if its own offsets equal the
                                // anchor offsets; otherwise valid stays false.
                                if (offSetY[columnIndex] == searchingModuleOffsetY &&
                                    offSetX[columnIndex] == searchingModuleOffsetX)
                                {
                                    valid = true;

                                    if (isRepetition)
                                    {
                                        // For a repetition, each cell in rows i from 0 and columns
                                        // j from 1 must carry offsets (i, j), with the column
                                        // shifted left by one. For example, a width 3, height 2
                                        // anchor at column 5, row 10 checks columns 5 and 6 for X
                                        // offsets 1 and 2, on rows 10 and 11 for Y offsets 0 and
                                        // 1.
                                        for (int i = searchingModuleOffsetY; i < searchingModuleSize.Height; i++)
                                        {
                                            // A row past the end of the state data comes back null
                                            // and makes the module incomplete.
                                            var searchRowLocal = searchStateData.GetRowByIndex(rowIndex + i);

                                            if (searchRowLocal != null)
                                            {
                                                var offSetYLocal = searchRowLocal.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                                                var offSetXLocal = searchRowLocal.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);

                                                for (int j = searchingModuleOffsetX; j < searchingModuleSize.Width; j++)
                                                {
                                                    if (offSetYLocal[columnIndex + j - searchingModuleOffsetX] != i ||
                                                        offSetXLocal[columnIndex + j - searchingModuleOffsetX] != j)
                                                    {
                                                        valid = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                valid = false;
                                            }

                                            if (!valid)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a plain module, offsets must count up from the
                                        // anchor. For example, a 2 by 2 module anchored at column
                                        // 4, row 7 needs (y 0, x 0) at (4, 7), (0, 1) at (5, 7),
                                        // (1, 0) at (4, 8) and (1, 1) at (5, 8).
                                        for (int i = 0; i < searchingModuleSize.Height; i++)
                                        {
                                            var searchRowLocal = searchStateData.GetRowByIndex(rowIndex + i);

                                            if (searchRowLocal != null)
                                            {
                                                var offSetYLocal = searchRowLocal.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                                                var offSetXLocal = searchRowLocal.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);

                                                for (int j = 0; j < searchingModuleSize.Width; j++)
                                                {
                                                    if (offSetYLocal[columnIndex + j] != i ||
                                                        offSetXLocal[columnIndex + j] != j)
                                                    {
                                                        valid = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                valid = false;
                                            }

                                            if (!valid)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (valid)
                                {
                                    if (isRepetition)
                                    {
                                        // A complete repetition marks the whole block shifted left
                                        // by the X offset. For example, an anchor at column 5 with
                                        // width 3 marks columns 4, 5 and 6.
                                        for (int i = 0; i < searchingModuleSize.Height; i++)
                                        {
                                            for (int j = 0; j < searchingModuleSize.Width; j++)
                                            {
                                                filteredSearchResult[rowIndex + i - searchingModuleOffsetY][columnIndex + j - searchingModuleOffsetX] = true;
                                            }
                                        }

                                        sourceData.KnittingElementPositions.Add(new Position<int>(columnIndex, rowIndex));
                                    }
                                    else
                                    {
                                        // A complete plain module marks the block from its anchor
                                        // cell, rowIndex to rowIndex + height - 1 and columnIndex
                                        // to columnIndex + width - 1.
                                        for (int i = 0; i < searchingModuleSize.Height; i++)
                                        {
                                            for (int j = 0; j < searchingModuleSize.Width; j++)
                                            {
                                                filteredSearchResult[rowIndex + i][columnIndex + j] = true;
                                            }
                                        }

                                        sourceData.KnittingElementPositions.Add(new Position<int>(columnIndex, rowIndex));
                                    }
                                }
                                else if (!valid && sourceData.SearchCutModules)
                                {
                                    // With SearchCutModules set, a key cell whose block is
                                    // incomplete or whose offsets do not match the anchor still
                                    // counts. Only that single cell is marked and recorded, in
                                    // both branches.
                                    if (isRepetition)
                                    {
                                        filteredSearchResult[rowIndex][columnIndex] = true;
                                        sourceData.KnittingElementPositions.Add(new Position<int>(columnIndex, rowIndex));
                                    }
                                    else
                                    {
                                        filteredSearchResult[rowIndex][columnIndex] = true;
                                        sourceData.KnittingElementPositions.Add(new Position<int>(columnIndex, rowIndex));
                                    }
                                }
                            }
                        }
                    }

                    CurrentStatus.Cache.ResetSearchCache();
                }
                else
                {
                    // Either offset kind searches both offsets together, using ValueFront and
                    // ValueRear as a pair.
                    if (sourceData.Kind == NeedleDataKind.KeOffsetY || sourceData.Kind == NeedleDataKind.KeOffsetX)
                    {
                        searchCommand = this.BuildSearchCommand(NeedleDataKind.KeOffsetY, NeedleDataKind.KeOffsetX, sourceData.ValueFront, sourceData.ValueRear);
                    }

                    // For form flags, ValueRear 0 searches the flags alone. Any other ValueRear is
                    // used as a 16-bit form module key, so the cast to ushort keeps only its low
                    // 16 bits.
                    if (sourceData.Kind == NeedleDataKind.FormFlags)
                    {
                        var searchQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

                        if (sourceData.ValueRear == 0)
                        {
                            searchCommand = searchQueryBuilder.SearchFormFlags((FormFlags)sourceData.ValueFront, true);
                        }
                        else
                        {
                            var formModuleKey = new KeKey16() { Key = (ushort)sourceData.ValueRear };
                            searchCommand = searchQueryBuilder.SearchFormFlagsWithFormModules(formModuleKey, (FormFlags)sourceData.ValueFront);
                        }
                    }

                    if (false /* other version: sourceData.Kind == NeedleDataKind.AbrasionPosition || sourceData.Kind == NeedleDataKind.AbrasionIndexRear (no abrasion kinds here) */)
                    {
                        // other version: searchCommand = this.BuildSearchCommand(NeedleDataKind.AbrasionPosition, NeedleDataKind.AbrasionIndexRear, sourceData.ValueFront, sourceData.ValueRear);
                    }

                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    // SourceRows is set before every SearchNd call because the parser is shared,
                    // and each query must read the intended state data.
                    searchQueryParser.SourceRows = searchStateData.Rows.ToArray();
                    filteredSearchResult = searchQueryParser.SearchNd(searchCommand);
                    sw.Stop();
                }

                if (sourceData.IsInverse)
                {
                    // Inversion is limited to the search row range; rows outside it are handled by
                    // InvertResult.
                    SearchAndReplaceUtilities.InvertResult(ref filteredSearchResult, this.CurrentStatus.SearchRowIndexFrom, this.CurrentStatus.SearchRowIndexTo);
                }

                // The selection mask ORs the grids of four queries on the target state data's
                // selection: Selection alone, and Selection combined with SearchResult, with
                // SearchHit, and with both. Whole selected rows and columns are then added, and
                // the mask is ANDed into the hits. For example, a needle hit outside any selection
                // ends up false.
                if (this.CurrentStatus.SearchInSelection)
                {
                    // filter selected rows and fields
                    string selectionSearchCommand = this.BuildSearchCommand(NeedleDataKind.Selection, (ushort)SelectionKind.Selection);

                    var selStateData = this.SearchTargetStateData;
                    searchQueryParser.SourceRows = selStateData.Rows.ToArray();
                    var selectedResult = searchQueryParser.SearchNd(selectionSearchCommand);

                    selectionSearchCommand = this.BuildSearchCommand(NeedleDataKind.Selection, (ushort)(SelectionKind.Selection | SelectionKind.SearchResult));
                    searchQueryParser.SourceRows = selStateData.Rows.ToArray();
                    var searchResult = searchQueryParser.SearchNd(selectionSearchCommand);

                    for (int i = 0; i < selectedResult.Length; i++)
                    {
                        for (int j = 0; j < selectedResult[i].Length; j++)
                        {
                            selectedResult[i][j] = selectedResult[i][j] || searchResult[i][j];
                        }
                    }

                    selectionSearchCommand = this.BuildSearchCommand(NeedleDataKind.Selection, (ushort)(SelectionKind.Selection | SelectionKind.SearchHit));
                    searchQueryParser.SourceRows = selStateData.Rows.ToArray();
                    var selectedHoverResult = searchQueryParser.SearchNd(selectionSearchCommand);

                    for (int i = 0; i < selectedResult.Length; i++)
                    {
                        for (int j = 0; j < selectedResult[i].Length; j++)
                        {
                            selectedResult[i][j] = selectedHoverResult[i][j] || selectedResult[i][j];
                        }
                    }

                    selectionSearchCommand = this.BuildSearchCommand(NeedleDataKind.Selection, (ushort)(SelectionKind.Selection | SelectionKind.SearchResult | SelectionKind.SearchHit));
                    searchQueryParser.SourceRows = selStateData.Rows.ToArray();
                    var searchResultSelectedHover = searchQueryParser.SearchNd(selectionSearchCommand);

                    for (int i = 0; i < selectedResult.Length; i++)
                    {
                        for (int j = 0; j < selectedResult[i].Length; j++)
                        {
                            selectedResult[i][j] = searchResultSelectedHover[i][j] || selectedResult[i][j];
                        }
                    }

                    for (int i = 0; i < selectedResult.Length; i++)
                    {
                        // Every index of the mask needs a row in the target state data here.
                        if (selStateData.GetRowByIndex(i).IsRowSelected)
                        {
                            for (int j = 0; j < selectedResult[i].Length; j++)
                            {
                                selectedResult[i][j] = true;
                            }
                        }
                    }

                    // The column count is taken from the first row, so this needs at least one row
                    // in the mask.
                    for (int i = 0; i < selectedResult[0].Length; i++)
                    {
                        if (selStateData.GetColumnByIndex(i).IsColumnSelected)
                        {
                            for (int j = 0; j < selectedResult.Length; j++)
                            {
                                selectedResult[j][i] = true;
                            }
                        }
                    }

                    // The AND walks the hit grid's size, so the mask must have at least as many
                    // rows and needles.
                    for (int i = 0; i < filteredSearchResult.Length; i++)
                    {
                        for (int j = 0; j < filteredSearchResult[i].Length; j++)
                        {
                            filteredSearchResult[i][j] = filteredSearchResult[i][j] && selectedResult[i][j];
                        }
                    }
                }

                // save result
                searchConstraint.ResultPositions = filteredSearchResult;
                // The stored grid is what CreateSearchResult later reads when the marks are
                // rebuilt.
                CurrentStatus.Cache.ResetSearchCache();
            }

            // Passing false only stores ResultPositions. Marks on the target state data stay
            // unchanged until UpdateSearchHits runs.
            if (shouldUpdateHitPoints)
            {
                this.UpdateSearchHits();
            }
        }
        #endregion
    }
}
