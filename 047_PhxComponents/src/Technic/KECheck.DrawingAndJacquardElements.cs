/*
 * Checks a knitting element's pattern data in one of two modes, drawing or jacquard, and reports
 * every problem found in a single pass instead of stopping at the first one. Failures go into the
 * shared kecErrorMessages dictionary, keyed by message kind. The first failure of a kind creates
 * its message, and later failures add their pin position and search query to that same message, so
 * each kind yields one message covering all affected places. The drawing check runs per-region row
 * checks, then module-wide checks. The jacquard check walks each region's tiles, collects row
 * indexes in sets, and turns them into messages after the loop.
 */
namespace Phx.Components.Technic
{
    using System.Collections.Generic;
    using System.Linq;

    using Phx.Components.Business;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Components.Technic.Messages;

    public partial class KECheck : IKECheck
    {
        /// <summary>
        /// Runs the connection point check and discards the list it produces, returning only the
        /// pass/fail result.
        /// </summary>
        private bool CheckConnectionPoints()
        {
            return this.CheckWithConnectionPointList(out IEnumerable<IConnectionPointInfo> _, true);
        }

        /// <summary>
        /// Returns false if any region check or module-wide check failed. Each failing check has
        /// already added or extended its entry in kecErrorMessages.
        /// </summary>
        private bool CheckDrawingElement()
        {
            bool kecOk = true;
            // The first column's id is the pin column for every region-level message, so all those
            // pins sit in that column at the region's first row.
            uint columnId = this.Module.StateData.GetColumnByIndex(0).ColumnId;

            foreach (IModuleRegionData region in this.Module.StateData.Regions)
            {
                var firstRow = region.FirstRow;
                var lastRow = region.LastRow;

                // A region missing its first or last row is skipped entirely, including its
                // repetition check.
                if (firstRow != null && lastRow != null)
                {
                    if (!region.Rows.Any(a => a.IsDesignRow))
                    {
                        var searchQuery = this.searchSyntaxGenerator.SearchRowsById(firstRow.RowId, lastRow.RowId);
                        var tupel = (columnId, firstRow.RowId, (ControlDataKind?)null);
                        // The first region with this problem creates the message with one-element
                        // pin and query lists. Later regions append to that message, so one
                        // message lists all offending regions.
                        if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoDesignRow))
                        {
                            IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinList = [tupel];
                            List<string> parameterList = [searchQuery];
                            this.kecErrorMessages[KECheckMessageKind.KEC_NoDesignRow] = new KEC_NoDesignRowMessage(this.Module.StateData, parameterList, pinList);
                        }
                        else
                        {
                            this.kecErrorMessages[KECheckMessageKind.KEC_NoDesignRow].PinPositions.Add(tupel);
                            this.kecErrorMessages[KECheckMessageKind.KEC_NoDesignRow].SelectionQueries.Add(searchQuery);
                        }

                        kecOk = false;
                    }

                    if (!region.Rows.Any(a => a.IsTechnicalRow))
                    {
                        var searchQuery = this.searchSyntaxGenerator.SearchRowsById(firstRow.RowId, lastRow.RowId);
                        var tupel = (columnId, firstRow.RowId, (ControlDataKind?)null);
                        if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoTechnicRow))
                        {
                            IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinList = [tupel];
                            List<string> parameterList = [searchQuery];
                            this.kecErrorMessages[KECheckMessageKind.KEC_NoTechnicRow] = new KEC_NoTechnicRowMessage(this.Module.StateData, parameterList, pinList);
                        }
                        else
                        {
                            this.kecErrorMessages[KECheckMessageKind.KEC_NoTechnicRow].PinPositions.Add(tupel);
                            this.kecErrorMessages[KECheckMessageKind.KEC_NoTechnicRow].SelectionQueries.Add(searchQuery);
                        }
                        kecOk = false;
                    }

                    // Example: a region with 3 design rows and 2 technical rows fails here (2 <
                    // 3). A region with neither kind gets both earlier errors but not this one,
                    // since 0 < 0 is false.
                    if (region.Rows.Count(a => a.IsTechnicalRow) < region.Rows.Count(a => a.IsDesignRow))
                    {
                        var searchQuery = this.searchSyntaxGenerator.SearchRowsById(firstRow.RowId, lastRow.RowId);
                        var tupel = (columnId, firstRow.RowId, (ControlDataKind?)null);
                        if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_CountDesignRowsGreaterCountTechnicRows))
                        {
                            IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinList = [tupel];
                            List<string> parameterList = [searchQuery];
                            this.kecErrorMessages[KECheckMessageKind.KEC_CountDesignRowsGreaterCountTechnicRows] = new KEC_CountDesignRowsGreaterCountTechnicRowsMessage(this.Module.StateData, parameterList, pinList);
                        }
                        else
                        {
                            this.kecErrorMessages[KECheckMessageKind.KEC_CountDesignRowsGreaterCountTechnicRows].PinPositions.Add(tupel);
                            this.kecErrorMessages[KECheckMessageKind.KEC_CountDesignRowsGreaterCountTechnicRows].SelectionQueries.Add(searchQuery);
                        }
                        kecOk = false;
                    }

                    // The region's rows are copied into a list before the repetition check, which
                    // takes a list.
                    var rowList = region.Rows.ToList();

                    if (!this.CheckRepetitionElement(rowList))
                    {
                        kecOk = false;
                    }
                }
            }

            // The module-wide checks below run whatever the region loop found, so their messages
            // are gathered in the same pass.
            if (!this.CheckNeedleActionInDesignRow())
            {
                kecOk = false;
            }

            if (!this.CheckDesignRowsInVisualRow())
            {
                kecOk = false;
            }

            if (!this.CheckTechnicRowsInVisualRow())
            {
                kecOk = false;
            }

            // Covers the whole module: the full row index range and needles 0 to NrOfNeedles - 1.
            // For example, 200 needles gives 0..199.
            if (!this.CheckS0Rows(this.Module.StateData.FirstRow.RowIndex, this.Module.StateData.LastRow.RowIndex, 0, this.Module.StateData.NrOfNeedles - 1))
            {
                kecOk = false;
            }

            if (!this.CheckIfTransferAndKnittingOnSameRowValid())
            {
                kecOk = false;
            }

            // Only the width of the drawing size is used; the tuple returned through the out
            // parameter is discarded.
            var width = this.Module.GetDrawingSizeOfKnittingElementDesign(out (int, int) _).Width;
            if (width == 0)
            {
                // This message has no pin positions and is assigned directly, replacing any
                // earlier entry of this kind.
                this.kecErrorMessages[KECheckMessageKind.KEC_InvalidDrawingWidthOfDrawingModule] = new KEC_InvalidDrawingWidthOfDrawingModuleMessage((IEnumerable<(uint?, uint, ControlDataKind?)>)null);
                kecOk = false;
            }

            // The column layer check runs only when the state is IsStateKw; the && skips
            // CheckColumnsLayer otherwise.
            if (this.Module.StateData.IsStateKw && !this.CheckColumnsLayer())
            {
                kecOk = false;
            }

            return kecOk;
        }

        /// <summary>
        /// Returns false if any tile lacks an attribute row or a valid jacquard attribute, or if
        /// any row landed in either design row set. Row indexes go into the sets during the tile
        /// loop, and their messages are built only after all regions are done.
        /// </summary>
        private bool CheckJacquardElement()
        {
            // The sets are shared across every tile of every region, so a row index reported more
            // than once still gets only one pin.
            HashSet<int> noDesignRows = [];
            HashSet<int> wrongDesignRows = [];
            bool kecOk = true;

            foreach (IModuleRegionData region in this.Module.StateData.Regions)
            {
                if (region.FirstRow != null && region.LastRow != null)
                {
                    var tileList = this.Module.GetTilesOfKe(region.FirstRow.RowIndex, region.LastRow.RowIndex).ToList();

                    // This method only ever sets the flag to true; it never clears it.
                    if (tileList.Any(a => a.IsFunctionColumnAvailable))
                    {
                        this.doCheckSearchAttribsOutOfTiles = true;
                    }

                    foreach (KeTile tile in tileList)
                    {
                        // Rows are sorted into the two sets before the attribute check, so a tile
                        // later skipped by continue still contributes its rows.
                        this.CheckIfJacquardRowWithDesignSymbolsIsDesignRow(tile, noDesignRows, wrongDesignRows);

                        if (!this.CheckUsedColorsInVisualRows(tile))
                        {
                            kecOk = false;
                        }

                        // Rows with the ATTRIB symbol, in tile order; the next checks use the
                        // first and last of them.
                        var attribList = tile.RowList.Where(rowData => rowData.SymbolId == SymbolId.ATTRIB).ToList();

                        // A tile with no attribute row is pinned at its own first row. The
                        // continue skips the jacquard attribute check, because there are no
                        // attribute rows to pin it to.
                        if (!attribList.Any())
                        {
                            uint firstRowId = this.Module.StateData.GetRowByIndex(tile.RowList.First().RowIndex).RowId;
                            uint columnId = this.Module.StateData.GetColumnByIndex(0).ColumnId;
                            var tupel = (columnId, firstRowId, (ControlDataKind?)null);
                            var searchQuery = this.searchSyntaxGenerator.SearchRowById(firstRowId);
                            if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoAttribRowInJacquardTile))
                            {
                                IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinList = [tupel];
                                List<string> parameterList = [searchQuery];
                                this.kecErrorMessages[KECheckMessageKind.KEC_NoAttribRowInJacquardTile] = new KEC_NoAttribRowInJacquardTileMessage(this.Module.StateData, parameterList, pinList);
                            }
                            else
                            {
                                this.kecErrorMessages[KECheckMessageKind.KEC_NoAttribRowInJacquardTile].PinPositions.Add(tupel);
                                this.kecErrorMessages[KECheckMessageKind.KEC_NoAttribRowInJacquardTile].SelectionQueries.Add(searchQuery);
                            }

                            kecOk = false;
                            continue;
                        }

                        // A failing tile is pinned at its first attribute row, and its search
                        // query spans from the first to the last attribute row.
                        if (!CheckForJacquardAttribute(tile))
                        {
                            uint firstRowId = this.Module.StateData.GetRowByIndex(attribList.First().RowIndex).RowId;
                            uint lastRowId = this.Module.StateData.GetRowByIndex(attribList.Last().RowIndex).RowId;
                            uint columnId = this.Module.StateData.GetColumnByIndex(0).ColumnId;
                            var tupel = (columnId, firstRowId, (ControlDataKind?)null);
                            var searchQuery = this.searchSyntaxGenerator.SearchRowsById(firstRowId, lastRowId);
                            if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoAttribPictureSideInJacquardTile))
                            {
                                IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinList = [tupel];
                                List<string> parameterList = [searchQuery];
                                this.kecErrorMessages[KECheckMessageKind.KEC_NoAttribPictureSideInJacquardTile] = new KEC_NoAttribPictureSideInJacquardTileMessage(this.Module.StateData, parameterList, pinList);
                            }
                            else
                            {
                                this.kecErrorMessages[KECheckMessageKind.KEC_NoAttribPictureSideInJacquardTile].PinPositions.Add(tupel);
                                this.kecErrorMessages[KECheckMessageKind.KEC_NoAttribPictureSideInJacquardTile].SelectionQueries.Add(searchQuery);
                            }

                            kecOk = false;
                        }
                    }
                }
            }

            // Each row index collected for a visual row that begins with a non-design row becomes
            // one pin and one single-row query in a shared message.
            if (noDesignRows.Any())
            {
                kecOk = false;

                uint columnId = this.Module.StateData.GetColumnByIndex(0).ColumnId;
                foreach (int rowIndex in noDesignRows)
                {
                    uint rowId = this.Module.StateData.GetRowByIndex(rowIndex).RowId;
                    var searchQuery = this.searchSyntaxGenerator.SearchRowById(rowId);
                    var tupel = (columnId, rowId, (ControlDataKind?)null);
                    if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoDesignRowInVisualRow))
                    {
                        IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinList = [tupel];
                        List<string> parameterList = [searchQuery];
                        this.kecErrorMessages[KECheckMessageKind.KEC_NoDesignRowInVisualRow] = new KEC_NoDesignRowInVisualRowMessage(this.Module.StateData, parameterList, pinList);
                    }
                    else
                    {
                        this.kecErrorMessages[KECheckMessageKind.KEC_NoDesignRowInVisualRow].PinPositions.Add(tupel);
                        this.kecErrorMessages[KECheckMessageKind.KEC_NoDesignRowInVisualRow].SelectionQueries.Add(searchQuery);
                    }
                }
            }

            // Each row index collected for a design row that repeats within a visual row is
            // reported the same way, under its own message kind.
            if (wrongDesignRows.Any())
            {
                kecOk = false;
                uint columnId = this.Module.StateData.GetColumnByIndex(0).ColumnId;
                foreach (int rowIndex in wrongDesignRows)
                {
                    uint rowId = this.Module.StateData.GetRowByIndex(rowIndex).RowId;
                    var searchQuery = this.searchSyntaxGenerator.SearchRowById(rowId);
                    var tupel = (columnId, rowId, (ControlDataKind?)null);
                    if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_WrongDesignRowInVisualRow))
                    {
                        IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinList = [tupel];
                        List<string> parameterList = [searchQuery];
                        this.kecErrorMessages[KECheckMessageKind.KEC_WrongDesignRowInVisualRow] = new KEC_WrongDesignRowInVisualRowMessage(this.Module.StateData, parameterList, pinList);
                    }
                    else
                    {
                        this.kecErrorMessages[KECheckMessageKind.KEC_WrongDesignRowInVisualRow].PinPositions.Add(tupel);
                        this.kecErrorMessages[KECheckMessageKind.KEC_WrongDesignRowInVisualRow].SelectionQueries.Add(searchQuery);
                    }
                }
            }

            return kecOk;
        }

        /// <summary>
        /// Walks the tile's rows in order, ignoring rows whose symbol is e, g or ATTRIB. Each
        /// visual row must begin with a design row, and later rows of that same visual row must not
        /// be design rows. Example: visual numbers 5, 5, 6 with design flags true, false, false
        /// puts the third row in noDesignRows. If the second row were also a design row, it would
        /// go into wrongDesignRows.
        /// </summary>
        private void CheckIfJacquardRowWithDesignSymbolsIsDesignRow(KeTile actTile, HashSet<int> noDesignRows, HashSet<int> wrongDesignRows)
        {
            // Starting at -1 makes the first counted row open a new visual row, unless a row's
            // visual number is itself -1.
            int lastVisibleRowNumber = -1;
            foreach (KeTile.RowData rowData in actTile.RowList)
            {
                if(rowData.SymbolId == SymbolId.e || rowData.SymbolId == SymbolId.g || rowData.SymbolId == SymbolId.ATTRIB)
                {
                    continue;
                }

                IRowData actRow = this.Module.StateData.GetRowByIndex(rowData.RowIndex);

                if (actRow.VisualRowNumber == lastVisibleRowNumber && actRow.IsDesignRow)
                {
                    wrongDesignRows.Add(rowData.RowIndex);
                }
                else if (actRow.VisualRowNumber != lastVisibleRowNumber && !actRow.IsDesignRow)
                {
                    noDesignRows.Add(rowData.RowIndex);
                }

                // Only counted rows update this, so ignored symbol rows between rows of one visual
                // row do not split it.
                lastVisibleRowNumber = actRow.VisualRowNumber;
            }
        }
    }
}
