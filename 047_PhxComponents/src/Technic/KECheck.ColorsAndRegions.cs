/*
 * Validates knitting-element tiles and the module's regions against the state data and records
 * every failure in the shared kecErrorMessages dictionary, keyed by message kind. The first
 * failure of a kind creates a message holding one selection query and one pin position, and later
 * failures of that kind append to the same message's lists. CheckUsedColorsInVisualRows walks one
 * tile's rows grouped by visual row and applies three color rules. CheckMultiWideningFormElement
 * inspects the search row of each tile in each region and may set doCheckSearchAttribsOutOfTiles.
 * CheckRegions checks row keys and region membership and stops at its first failure.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {        
        /// <summary>
        /// Looks only at needles FromNeedle..ToNeedle inclusive of each row and keeps going after
        /// an error, so every offending row is reported; the result is false if any rule failed in
        /// any row.
        /// </summary>
        private bool CheckUsedColorsInVisualRows(KeTile actTile)
        {
            // -1 means no visual row has been entered yet; colors starts empty, so the first reset
            // it causes changes nothing.
            int currentVisualRow = -1;
            bool check = true;
            // Holds one color per earlier knit row of the current visual row and is emptied
            // whenever a design row or a new visual row number is reached.
            HashSet<Key16> colors = new HashSet<Key16>();
            foreach (var tileRow in actTile.RowList)
            {
                // Search rows are skipped before any bookkeeping, so they neither count as knit
                // rows nor reset the color history.
                if (tileRow.SymbolId == SymbolId.SEARCH_COLOR || tileRow.SymbolId == SymbolId.SEARCH || tileRow.SymbolId == SymbolId.SEARCH_JACQUARD_FIRST_PATTERN_ROW)
                    continue;

                var row = Module.StateData.GetRowByIndex(tileRow.RowIndex);

                // A design row opens a fresh group and is not checked itself.
                if (row.IsDesignRow)
                {
                    colors.Clear();
                    currentVisualRow = row.VisualRowNumber;
                    continue;
                }

                if (currentVisualRow != row.VisualRowNumber)
                {
                    colors.Clear();
                    currentVisualRow = row.VisualRowNumber;
                }

                // Non-knit rows have already updated the visual row tracking above but contribute
                // no colors.
                if (!row.IsKnitRow)
                    continue;

                var dataFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                var dataRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);

                // Takes a window of the tile's width, e.g. FromNeedle 10 and ToNeedle 14 give the
                // five entries at indexes 10 to 14.
                IEnumerable<Key16> rowColorsFront = dataFront.Skip(actTile.FromNeedle)
                    .Take(actTile.ToNeedle - actTile.FromNeedle + 1);
                IEnumerable<Key16> rowColorsRear = dataRear.Skip(actTile.FromNeedle)
                    .Take(actTile.ToNeedle - actTile.FromNeedle + 1);

                // Front and rear colors are merged into one set, and Key16.Empty is dropped so
                // empty needles never count as a color; a row left with no colors is skipped.
                var colorsInStitches = rowColorsFront.Union(rowColorsRear).ToHashSet();
                colorsInStitches.Remove(Key16.Empty);

                if (!colorsInStitches.Any())
                    continue;

                //every visual row of one Ke should only contain one color
                if (colorsInStitches.Count > 1)
                {
                    check = false;
                    // The pin sits at the tile's leftmost column in this row, and the query
                    // selects a rectangle spanning the tile's full width but only this single row.
                    var minCol = Module.StateData.GetColumnByIndex(actTile.FromNeedle).ColumnId;
                    var maxCol = Module.StateData.GetColumnByIndex(actTile.ToNeedle).ColumnId;
                    var pinPos = (minCol, row.RowId, (ControlDataKind?)null);
                    string selectionQuery = searchSyntaxGenerator.SearchRectangleById(minCol, row.RowId, maxCol, row.RowId);

                    // Creating the message on first sight and appending afterwards gathers all
                    // locations for this kind into one message object.
                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_JacquardOnlyOneColorPerRowValid))
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardOnlyOneColorPerRowValid] = new KEC_JacquardOnlyOneColorPerRowValidMessage(Module.StateData,
                            new List<string>() { selectionQuery }, new List<(uint?, uint, ControlDataKind?)>() { pinPos });
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardOnlyOneColorPerRowValid].PinPositions.Add(pinPos);
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardOnlyOneColorPerRowValid].SelectionQueries.Add(selectionQuery);
                    }
                }

                //if a pattern color is in a jacquard ke -> error
                if (colorsInStitches.Any(a => !(a.GetTableColorType() == TableColorTypes.DefinitionColor)))
                {
                    // Checked independently of the one-color rule, so a single row can be added to
                    // several messages at once.
                    check = false;
                    var minCol = Module.StateData.GetColumnByIndex(actTile.FromNeedle).ColumnId;
                    var maxCol = Module.StateData.GetColumnByIndex(actTile.ToNeedle).ColumnId;
                    var pinPos = (minCol, row.RowId, (ControlDataKind?)null);
                    string selectionQuery = searchSyntaxGenerator.SearchRectangleById(minCol, row.RowId, maxCol, row.RowId);

                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_JacquardInvalidColor))
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardInvalidColor] = new KEC_JacquardInvalidColorMessage(Module.StateData,
                            new List<string>() { selectionQuery }, new List<(uint?, uint, ControlDataKind?)>() { pinPos });
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardInvalidColor].PinPositions.Add(pinPos);
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardInvalidColor].SelectionQueries.Add(selectionQuery);
                    }
                }

                //every color should only occur once in a visual row of a Ke -> overlaps are invalid
                if (colors.Intersect(colorsInStitches).Any())
                {
                    // Fires when a color used by an earlier knit row of the same visual row
                    // appears again, e.g. two knit rows of visual row 5 both using color A report
                    // the second one.
                    check = false;
                    var minCol = Module.StateData.GetColumnByIndex(actTile.FromNeedle).ColumnId;
                    var maxCol = Module.StateData.GetColumnByIndex(actTile.ToNeedle).ColumnId;
                    var pinPos = (minCol, row.RowId, (ControlDataKind?)null);
                    string selectionQuery = searchSyntaxGenerator.SearchRectangleById(minCol, row.RowId, maxCol, row.RowId);

                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_JacquardEachColorOnlyOncaInVisualRow))
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardEachColorOnlyOncaInVisualRow] = new KEC_JacquardEachColorOnlyOncaInVisualRowMessage(Module.StateData,
                            new List<string>() { selectionQuery }, new List<(uint?, uint, ControlDataKind?)>() { pinPos });
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardEachColorOnlyOncaInVisualRow].PinPositions.Add(pinPos);
                        kecErrorMessages[KECheckMessageKind.KEC_JacquardEachColorOnlyOncaInVisualRow].SelectionQueries.Add(selectionQuery);
                    }
                }

                // Only one of the row's colors is remembered, so when a row had several, only that
                // one is compared against later rows of the visual row.
                colors.Add(colorsInStitches.First());

            }
            return check;
        }

        ///Checks if the given tile has a 'Jacquard' or 'MultiJacquard' attribute
        private static bool CheckForJacquardAttribute(KeTile actTile)
        {
            // Only the presence of JacquardPictureSide matters; its value is not examined.
            if (!actTile.AttribValues.JacquardPictureSide.HasValue)
                return false;

            return true;
        }

        /// <summary>
        /// For each region, takes the tiles between its first and last row index and checks the
        /// tile's search row needle by needle; every needle whose symbol is neither 0 nor
        /// SEARCH_MULTI_WIDENING is reported as a single point, and the result is false if any was
        /// found.
        /// </summary>
        private bool CheckMultiWideningFormElement()
        {
            bool result = true;
            foreach (IModuleRegionData reg in Module.StateData.Regions)
            {
                // Regions lacking either boundary row cannot yield a row range and are skipped.
                if (reg.FirstRow == null || reg.LastRow == null)
                {
                    continue;
                }

                var tiles = Module.GetTilesOfKe(reg.FirstRow.RowIndex, reg.LastRow.RowIndex).ToList();

                // Once set to true here it is never cleared by this method, so one region with a
                // function column keeps it true for all others.
                if (tiles.Any(a => a.IsFunctionColumnAvailable))
                    doCheckSearchAttribsOutOfTiles = true;

                foreach (KeTile tile in tiles)
                {
                    var tileCopy = tile;
                    // FirstOrDefault follows StateData.Rows order, so only the first row of the
                    // tile that is marked SEARCH is examined; a tile without one is skipped.
                    IRowData searchRow = Module.StateData.Rows.FirstOrDefault(row =>
                        tileCopy.RowList.Any(tileRow => tileRow.RowIndex == row.RowIndex && tileRow.SymbolId == SymbolId.SEARCH));
                    if (searchRow == null)
                        continue;

                    INeedleDataSymbolId row = searchRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    for (int needle = tileCopy.FromNeedle; needle <= tileCopy.ToNeedle; needle++)
                    {
                        // 0 and SEARCH_MULTI_WIDENING are the only symbols accepted in this row.
                        if (row[needle] == 0 || row[needle] == SymbolId.SEARCH_MULTI_WIDENING)
                            continue;
                        //search symbol not allowed in search row of MultijacqWidening

                        var col = Module.StateData.GetColumnByIndex(needle).ColumnId;
                        (uint?, uint, ControlDataKind?) pinPos = (col, searchRow.RowId, (ControlDataKind?)null);
                        // A point query selects just this one cell, unlike the row-wide rectangles
                        // of the color check.
                        string selectionQuery = searchSyntaxGenerator.SearchPointById(col, searchRow.RowId);

                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_MultiWideningWrongSymbolInSearchRow))
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_MultiWideningWrongSymbolInSearchRow] = new KEC_MultiWideningWrongSymbolInSearchRowMessage(
                                Module.StateData, new List<string>() { selectionQuery }, new List<(uint?, uint, ControlDataKind?)>() { pinPos });
                        }
                        else
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_MultiWideningWrongSymbolInSearchRow].PinPositions.Add(pinPos);
                            kecErrorMessages[KECheckMessageKind.KEC_MultiWideningWrongSymbolInSearchRow].SelectionQueries.Add(selectionQuery);
                        }
                        // The loop goes on after an error so that every wrong needle in every tile
                        // is listed.
                        result = false;
                    }
                }
            }
            return result;
        }

        //check for uniqueness of regions
        //one every row but not null
        private bool CheckRegions()
        {
            //has every row a key?
            foreach (IRowData row in Module.StateData.Rows)
            {
                // The first row with key 0 ends the whole check; the message carries no location
                // and replaces any earlier entry of this kind.
                if (row.RegionOrSinglePatternKey.Key == 0)
                {
                    kecErrorMessages[KECheckMessageKind.KEC_MissingRegionKey] = new KEC_MissingRegionKeyMessage(null);
                    return false;
                }
            }

            // Materialized once so the duplicate count and the later loop see the same set of
            // regions.
            var regions = Module.StateData.Regions.ToArray();

            //Check if all Regions are valid (only 1 Key) - this should never be the case!
            if (regions.ToHashSet().Count != regions.Length)
            {
                // Duplicates are found by comparing the region objects with their own equality,
                // counting the distinct ones against the total.
                kecErrorMessages[KECheckMessageKind.KEC_DuplicateRegions] = new KEC_DuplicateRegionsMessage(null);
                return false;
            }

            //check for every region if there are rows behind it
            foreach (var region in regions)
            {
                // A region with no rows is treated as a mismatch just like a row carrying the
                // wrong key.
                var regionRows = region.Rows.ToList();
                if (!regionRows.Any())
                {
                    kecErrorMessages[KECheckMessageKind.KEC_RegionRowMismatch] = new KEC_RegionRowMismatchMessage(null);
                    return false;
                }
                //check for every row of the region if it has the same key as the region
                foreach (var row in regionRows)
                {
                    // Each row of a region must carry exactly the region's key value.
                    if (row.RegionOrSinglePatternKey.Key != region.Key.Key)
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_RegionRowMismatch] = new KEC_RegionRowMismatchMessage(null);
                        return false;
                    }
                }
            }
            // Reached only when every row has a key, no region is duplicated and every region's
            // rows match it.
            return true;
        }
    }
}
