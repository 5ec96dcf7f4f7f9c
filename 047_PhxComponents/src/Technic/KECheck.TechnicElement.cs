/*
 * Validates the technic elements of a module region by region: for each region it collects the
 * tiles that cover the region's rows, and for every non-empty tile it checks the operating rows
 * (attribute, repeat and search rows), the function column to the left of the tile, the repeat
 * column to its right, and the symbols, colors, needle actions and range marks at every needle of
 * every tile row. Each failure becomes an entry in the shared kecErrorMessages dictionary: one
 * message per KECheckMessageKind, whose pin positions and selection queries grow as more locations
 * are found. Runs of neighbouring faulty needles in a row, or faulty rows in a column, are merged
 * through AdjustSelectionSpanOfMessage. Several checks are delegated to sibling helpers of the
 * partial class and are gated by the doCheck* flags, and doCheckSearchAttribsOutOfTiles is
 * switched on as a side effect. The result is true only when no check failed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Windows;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
        /// <summary>
        /// Never returns early: a failure only clears the result flag, so every region, tile, row
        /// and needle is still visited and all messages are collected in one pass.
        /// </summary>
        private bool CheckTechnicElement()
        {
            // Starts true and is only ever set to false, so a single failing check anywhere
            // decides the result.
            bool returnValue = true;
            // A search-row color counts as transparent when its key equals the key of Key16.Empty.
            ushort transparentColorKeyCode = Key16.Empty.Key;
            // Indexed by absolute module row index, not by the row's position inside a tile or
            // region. The slots stay null unless doCheckNeedleRangeMarks is set; only bind-off
            // rows later overwrite their slot.
            List<RowRange<NeedleRangeMark>>[] rowRangeList = new List<RowRange<NeedleRangeMark>>[Module.StateData.NrOfRows];
            if (doCheckNeedleRangeMarks)
            {
                for (int i = 0; i < Module.StateData.NrOfRows; i++)
                {
                    // Gives every row an empty list first, so rows without bind-off symbols still
                    // hold a list rather than null when the whole array is passed to
                    // CheckNeedleRangeMarkAreas.
                    rowRangeList[i] = new List<RowRange<NeedleRangeMark>>();
                }
            }

            // Computed once for the whole module. Each tile later compares it with whether a
            // delayed cast-off symbol was found in its function column: a definition without a
            // symbol and a symbol without a definition are both reported.
            bool definitionOfDelayedCastOffAvailable = doCheckDelayedCastOff && Module.IsCastOffDelayedForBindOffModules;

            // Check every tile.
            foreach (IModuleRegionData moduleRegion in Module.StateData.Regions)
            {
                // Takes the tiles whose rows fall between the region's first and last row index.
                // The list is materialised because it is scanned twice, once by Any and once by
                // the loop.
                List<KeTile> tileList = Module.GetTilesOfKe(moduleRegion.FirstRow.RowIndex, moduleRegion.LastRow.RowIndex).ToList();
                if (tileList.Any(tile => tile.IsFunctionColumnAvailable))
                {
                    // This is a class field and nothing here sets it back to false, so once any
                    // region has a tile with a function column, it stays true for later regions
                    // and for any check that reads it afterwards.
                    doCheckSearchAttribsOutOfTiles = true;
                }

                foreach (KeTile tile in tileList)
                {
                    // Set only inside the function-column branch, so in a tile without a function
                    // column it stays false for every row.
                    bool delayedCastOffSymbolFound = false;
                    // Collects the distinct non-Clear symbols of the repeat row. More than one
                    // entry is reported as KEC_OnlyOneRepetitionSymbolAllowed when the jac
                    // fade-out checks are on.
                    var symbolFoundInRepeatRow = new HashSet<SymbolId>();
                    // Holds the diamond colors already used by JacFadeOutOfTubelarNeedle rows. It
                    // is emptied at every WeightAssignment or JacFadeOutOfTubelarCylinder row, so
                    // colors must be unique only between two such rows.
                    var diamondFoundPerRepeat = new HashSet<Key16>();
                    KeTile tileCopy = tile;

                    // Is the given tile not empty?
                    if (tileCopy.RowList.Any())
                    {
                        // Runs for every non-empty tile, whether or not it has a function column,
                        // and is given the region's row bounds rather than the tile's.
                        if (!CheckVisualRowsOfFunctionColumns(moduleRegion.FirstRow.RowIndex, moduleRegion.LastRow.RowIndex, tile))
                        {
                            returnValue = false;
                        }

                        // The function column is the needle column just left of the tile, index
                        // FromNeedle - 1. All function-column pins below use that index.
                        if (tileCopy.IsFunctionColumnAvailable)
                        {
                            // Only operating symbols in function column?
                            if (tileCopy.RowList.All(
                                    tileRow =>
                                        tileRow.SymbolId == SymbolId.RepeatOccurrence ||
                                        tileRow.SymbolId == SymbolId.SearchOccurrence ||
                                        tileRow.SymbolId == SymbolId.AttribOccurrence))
                            {
                                // Yes => the executing row is missing.
                                uint columnIdOfNeedleLeft = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                // This is the column right of the tile, where the repeat column
                                // sits. When the tile already ends at the last needle there is no
                                // column to its right, so the tile's own last column is used
                                // instead. Example: with NrOfNeedles 100, ToNeedle 50 gives 51,
                                // but ToNeedle 99 stays 99.
                                int columnIndex = tileCopy.ToNeedle < Module.StateData.NrOfNeedles - 1 ? tileCopy.ToNeedle + 1 : tileCopy.ToNeedle;
                                uint columnIdOfNeedleRight = Module.StateData.GetColumnByIndex(columnIndex).ColumnId;
                                // The first and last entries of RowList are taken as the tile's
                                // top and bottom rows. The row loop further down relies on the
                                // same ordering.
                                uint firstRowId = Module.StateData.GetRowByIndex(tileCopy.RowList.First().RowIndex).RowId;
                                uint lastRowId = Module.StateData.GetRowByIndex(tileCopy.RowList.Last().RowIndex).RowId;
                                (uint?, uint, ControlDataKind?) pinPosition = new(columnIdOfNeedleLeft, firstRowId, default);
                                // The selection covers the whole tile, from the function column to
                                // the repeat column and from its first to its last row. The pin
                                // marks only the top-left corner.
                                string pinSelection = searchSyntaxGenerator.SearchRectangleById(
                                    columnIdOfNeedleLeft,
                                    firstRowId,
                                    columnIdOfNeedleRight,
                                    lastRowId);
                                // Every message kind follows the same pattern. The first hit
                                // creates the message with a one-entry pin list and a one-entry
                                // selection list, and later hits append to the existing message.
                                // Each kind therefore ends up as a single message listing all its
                                // locations across tiles and regions. The ControlDataKind part of
                                // each pin is left at its default.
                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ExecutingRowMissing))
                                {
                                    IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                    List<string> pinSelectionList = new List<string> { pinSelection };
                                    kecErrorMessages[KECheckMessageKind.KEC_ExecutingRowMissing] = new KEC_ExecutingRowMissingMessage(Module.StateData, pinSelectionList, pinPositionList);
                                }
                                else
                                {
                                    kecErrorMessages[KECheckMessageKind.KEC_ExecutingRowMissing].PinPositions.Add(pinPosition);
                                    kecErrorMessages[KECheckMessageKind.KEC_ExecutingRowMissing].SelectionQueries.Add(pinSelection);
                                }

                                // The tile is still checked row by row after this, so its other
                                // faults are reported as well.
                                returnValue = false;
                            }
                        }

                        // Each operating symbol may appear in only one row per tile. These flags
                        // detect a second occurrence and are compared at the end for the
                        // all-or-none rule.
                        bool attribRowFound = false;
                        bool repeatRowFound = false;
                        bool searchRowFound = false;
                        int firstIndex = tileCopy.RowList.First().RowIndex;
                        int lastIndex = tileCopy.RowList.Last().RowIndex;
                        // Keeps the RowId of the first repeat row and stays 0 when the tile has
                        // none. It is passed to CheckRepeatAndSearchRanges and anchors the
                        // repeat-row message near the end of the tile.
                        uint repeatRowId = 0;
                        // First and last RowId of the bind-off rows, that is rows whose tile
                        // symbol is one of the cases grouped with Clear in the switch below. The
                        // delayed cast-off messages use them as the vertical extent of their
                        // selection; both stay 0 when no such row exists.
                        uint firstRowIdOfBindOffRows = 0;
                        uint lastRowIdOfBindOffRows = 0;
                        // One entry per attribute-row symbol with the column/row ids where it
                        // appears. Only symbols with more than one position are reported, after
                        // all rows are done.
                        List<(SymbolId, List<Position<uint>>)> invalidMultipleOccurencyPositions = new List<(SymbolId, List<Position<uint>>)>();
                        // These spans live across all rows of the tile, because they collect runs
                        // of consecutive faulty rows in one column: the repeat column or the
                        // function column.
                        PhxSpan<int> invalidSymbolInRepeatColumnSpan = PhxSpan<int>.Empty;
                        PhxSpan<int> invalidNeedleActionInRepeatColumnSpan = PhxSpan<int>.Empty;
                        PhxSpan<int> invalidColorInFunctionColumnSpan = PhxSpan<int>.Empty;
                        PhxSpan<int> invalidNeedleActionInFunctionColumnSpan = PhxSpan<int>.Empty;
                        // Receives the closed runs of DiveTailCompensation symbols in the current
                        // row. It is cleared at the start of each row, so each list belongs to one
                        // row only.
                        List<PhxSpan<int>> invalidSymbolsInDiveTailSpanList = new List<PhxSpan<int>>();
                        // Walks every row index between the tile's first and last row. Indices
                        // with no tile row are skipped, because the lookup below returns null for
                        // them.
                        for (int rowIndex = firstIndex; rowIndex <= lastIndex; rowIndex++)
                        {
                            // Per-row results for the column checks. They are fed into the
                            // tile-wide column spans after the needle loop.
                            bool invalidSymbolInRepeatColumn = false;
                            bool invalidNeedleActionInRepeatColumn = false;
                            bool invalidColorInFunctionColumn = false;
                            bool invalidNeedleActionInFunctionColumn = false;

                            invalidSymbolsInDiveTailSpanList.Clear();
                            // Linear search of the tile rows; null when the tile has no entry for
                            // this row index.
                            var row = tileCopy.RowList.FirstOrDefault(a => a.RowIndex == rowIndex);

                            // Is there a tile row selected?
                            if (row != null)
                            {
                                // Full row data from the module, looked up by absolute index. Its
                                // RowId, not the index, is what goes into pins and selection
                                // queries.
                                IRowData rowData = Module.StateData.Rows[rowIndex];
                                // Holds the first non-empty color met in a
                                // JacFadeOutOfTubelarNeedle row. Only that first color is checked
                                // against diamondFoundPerRepeat; later colors in the same row are
                                // not.
                                Key16 diamondKeyOfRow = Key16.Empty;
                                // The tile row's own symbol decides the row's role. A repeated
                                // operating symbol is reported, and the row is skipped entirely.
                                switch (row.SymbolId)
                                {
                                    case SymbolId.AttribOccurrence:
                                        if (attribRowFound)
                                        {
                                            // A second attribute row is pinned at the function
                                            // column of the offending row.
                                            uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                            (uint?, uint, ControlDataKind?) pinPosition = new(columnId, rowData.RowId, default);
                                            string pinSelection = searchSyntaxGenerator.SearchPointById(columnId, rowData.RowId);
                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_TooManyOperatingSymbolsFound))
                                            {
                                                IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                                List<string> pinSelectionList = new List<string> { pinSelection };
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound] = new KEC_TooManyOperatingSymbolsFoundMessage(Module.StateData, pinSelectionList, pinPositionList);
                                            }
                                            else
                                            {
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound].PinPositions.Add(pinPosition);
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound].SelectionQueries.Add(pinSelection);
                                            }

                                            returnValue = false;
                                            // This continue acts on the row loop, not on the
                                            // switch, so the duplicate row gets no needle, column
                                            // or transfer checks at all.
                                            continue;
                                        }

                                        attribRowFound = true;
                                        break;

                                    case SymbolId.RepeatOccurrence:
                                        if (repeatRowFound)
                                        {
                                            // A second repeat row is reported under the same
                                            // TooManyOperatingSymbolsFound message as duplicate
                                            // attribute and search rows.
                                            uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                            (uint?, uint, ControlDataKind?) pinPosition = new(columnId, rowData.RowId, default);
                                            string pinSelection = searchSyntaxGenerator.SearchPointById(columnId, rowData.RowId);
                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_TooManyOperatingSymbolsFound))
                                            {
                                                IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                                List<string> pinSelectionList = new List<string> { pinSelection };
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound] = new KEC_TooManyOperatingSymbolsFoundMessage(Module.StateData, pinSelectionList, pinPositionList);
                                            }
                                            else
                                            {
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound].PinPositions.Add(pinPosition);
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound].SelectionQueries.Add(pinSelection);
                                            }

                                            returnValue = false;
                                            // Skips the whole duplicate row, so repeatRowId keeps
                                            // the id of the first repeat row.
                                            continue;
                                        }

                                        // Only the first repeat row reaches this point, so its id
                                        // is the one used later.
                                        repeatRowId = rowData.RowId;
                                        repeatRowFound = true;
                                        break;

                                    case SymbolId.SearchOccurrence:
                                        if (searchRowFound)
                                        {
                                            // Duplicate search rows are pinned in the function
                                            // column, like the other duplicates.
                                            uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                            (uint?, uint, ControlDataKind?) pinPosition = new(columnId, rowData.RowId, default);
                                            string pinSelection = searchSyntaxGenerator.SearchPointById(columnId, rowData.RowId);
                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_TooManyOperatingSymbolsFound))
                                            {
                                                IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                                List<string> pinSelectionList = new List<string> { pinSelection };
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound] = new KEC_TooManyOperatingSymbolsFoundMessage(Module.StateData, pinSelectionList, pinPositionList);
                                            }
                                            else
                                            {
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound].PinPositions.Add(pinPosition);
                                                kecErrorMessages[KECheckMessageKind.KEC_TooManyOperatingSymbolsFound].SelectionQueries.Add(pinSelection);
                                            }

                                            returnValue = false;
                                            // Skips this row's needle checks, so the duplicate
                                            // search row's colors and symbols are not validated.
                                            continue;
                                        }

                                        // Remembered for the all-or-none comparison after the row
                                        // loop.
                                        searchRowFound = true;
                                        break;

                                    case SymbolId.Clear:
                                    case SymbolId.WeightAssignment:
                                    case SymbolId.JacFadeOutOfTubelarCylinder:
                                    case SymbolId.JacFadeOutOfTubelarNeedle:
                                    case SymbolId.HorizontalLinePoints3to8:
                                    case SymbolId.HorizontalBarSmall:
                                        // Remember the first and the last row of the bind off area.
                                        if (firstRowIdOfBindOffRows == 0)
                                        {
                                            // Only the first bind-off row sets the start. A RowId
                                            // of 0 is the marker for "not yet set".
                                            firstRowIdOfBindOffRows = rowData.RowId;
                                        }

                                        // Updated on every bind-off row, so after the loop it
                                        // holds the last one.
                                        lastRowIdOfBindOffRows = rowData.RowId;

                                        // Reads this row's needle range marks and stores the
                                        // filtered ranges in the row's slot of rowRangeList,
                                        // replacing the empty list created at the start. This
                                        // happens even when doCheckNeedleRangeMarks is off.
                                        INeedleDataRangeMarks needleDataRangeMarks = rowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                                        rowRangeList[rowIndex] = needleDataRangeMarks.GetRanges()
                                            .Where(
                                                a => false /* a.Value == NeedleRangeMark.InlayMarkerFullyOverlapped4 ||
                                                     a.Value == NeedleRangeMark.InlayMarkerFullyOverlapped3 ||
                                                     a.Value == NeedleRangeMark.InlayMarkerPartlyOverlapped3 ||
                                                     a.Value == NeedleRangeMark.InlayMarkerWithoutOverlapped3: other version */)
                                            .ToList();
                                        break;
                                }

                                if (row.SymbolId == SymbolId.WeightAssignment ||
                                    row.SymbolId == SymbolId.JacFadeOutOfTubelarCylinder)
                                {
                                    // Clear diamond color for every color search row.
                                    diamondFoundPerRepeat.Clear();
                                }

                                // Get the information about the points and the needle actions.
                                ((IDangerousTryGetInternalNeedleDataBuffer<SymbolId>)rowData.GetOrDefault(NeedleDataKind.SymbolId)).TryGetInternalBuffer(out SymbolId[] symbolIdCache);
                                // A tile without a function column may hold no symbol at its first
                                // needle, except in design rows. The rest of the row is skipped
                                // once this is reported, so its needle checks do not run.
                                if (!tileCopy.IsFunctionColumnAvailable && (ushort)symbolIdCache[tileCopy.FromNeedle] != 0 && !rowData.IsDesignRow)
                                {
                                    uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle).ColumnId;
                                    (uint?, uint, ControlDataKind?) pinPosition = new(columnId, rowData.RowId, default);
                                    string pinSelection = searchSyntaxGenerator.SearchPointById(columnId, rowData.RowId);
                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidSymbolsInTileWithoutSearchArea))
                                    {
                                        IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                        List<string> pinSelectionList = new List<string> { pinSelection };
                                        kecErrorMessages[KECheckMessageKind.KEC_InvalidSymbolsInTileWithoutSearchArea] = new KEC_InvalidSymbolsInTileWithoutSearchAreaMessage(Module.StateData, pinSelectionList, pinPositionList);
                                    }
                                    else
                                    {
                                        kecErrorMessages[KECheckMessageKind.KEC_InvalidSymbolsInTileWithoutSearchArea].PinPositions.Add(pinPosition);
                                        kecErrorMessages[KECheckMessageKind.KEC_InvalidSymbolsInTileWithoutSearchArea].SelectionQueries.Add(pinSelection);
                                    }

                                    returnValue = false;
                                    continue;
                                }

                                if (row.SymbolId == SymbolId.RepeatOccurrence)
                                {
                                    // Same clamp as for the executing-row selection: the repeat
                                    // column is the column after ToNeedle, or ToNeedle itself at
                                    // the right edge of the needle bed.
                                    int repeatColumnIndex = tileCopy.ToNeedle < Module.StateData.NrOfNeedles - 1 ?
                                        tileCopy.ToNeedle + 1 : tileCopy.ToNeedle;
                                    // A repeat row needs the RepeatColumn symbol in the column
                                    // right of the tile. The pin is placed on the tile's last
                                    // column, not on the column that was checked.
                                    if (symbolIdCache[repeatColumnIndex] != SymbolId.RepeatColumn)
                                    {
                                        uint columnId = Module.StateData.GetColumnByIndex(tileCopy.ToNeedle).ColumnId;
                                        (uint?, uint, ControlDataKind?) pinPosition = new(columnId, rowData.RowId, default);
                                        string pinSelection = searchSyntaxGenerator.SearchPointById(columnId, rowData.RowId);
                                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_MissingRepeatColumn))
                                        {
                                            IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                            List<string> pinSelectionList = new List<string> { pinSelection };
                                            kecErrorMessages[KECheckMessageKind.KEC_MissingRepeatColumn] = new KEC_MissingRepeatColumnMessage(Module.StateData, pinSelectionList, pinPositionList);
                                        }
                                        else
                                        {
                                            kecErrorMessages[KECheckMessageKind.KEC_MissingRepeatColumn].PinPositions.Add(pinPosition);
                                            kecErrorMessages[KECheckMessageKind.KEC_MissingRepeatColumn].SelectionQueries.Add(pinSelection);
                                        }

                                        returnValue = false;
                                    }
                                }

                                ((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>)rowData.GetOrDefault(NeedleDataKind.NeedleActionFront)).TryGetInternalBuffer(out NeedleActionId[] leftNeedleActionIdCache);
                                ((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>)rowData.GetOrDefault(NeedleDataKind.NeedleActionRear)).TryGetInternalBuffer(out NeedleActionId[] rightNeedleActionIdCache);
                                ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)rowData.GetOrDefault(NeedleDataKind.ColorIndexFront)).TryGetInternalBuffer(out Key16[] leftColorKeyCache);
                                ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)rowData.GetOrDefault(NeedleDataKind.ColorIndexRear)).TryGetInternalBuffer(out Key16[] rightColorKeyCache);
                                ((IDangerousTryGetInternalNeedleDataBuffer<NeedleRangeMark>)rowData.GetOrDefault(NeedleDataKind.NeedleRangeMarks)).TryGetInternalBuffer(out NeedleRangeMark[] needleRangeMarkCache);

                                // Function-column checks read index FromNeedle - 1 in the row's
                                // buffers, so a tile with a function column is expected to start
                                // at needle 1 or later.
                                if (tileCopy.IsFunctionColumnAvailable)
                                {
                                    // Check symbol in function column is an allowed one.
                                    if (!allowedSymbolsInFunctionColumn.Contains(row.SymbolId))
                                    {
                                        uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                        (uint?, uint, ControlDataKind?) pinPosition = new(columnId, rowData.RowId, default);
                                        string pinSelection = searchSyntaxGenerator.SearchPointById(columnId, rowData.RowId);
                                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidSymbolInFunctionColumn))
                                        {
                                            IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                            List<string> pinSelectionList = new List<string> { pinSelection };
                                            kecErrorMessages[KECheckMessageKind.KEC_InvalidSymbolInFunctionColumn] = new KEC_InvalidSymbolInFunctionColumnMessage(
                                                Module.StateData,
                                                pinSelectionList,
                                                pinPositionList);
                                        }
                                        else
                                        {
                                            kecErrorMessages[KECheckMessageKind.KEC_InvalidSymbolInFunctionColumn].PinPositions.Add(pinPosition);
                                            kecErrorMessages[KECheckMessageKind.KEC_InvalidSymbolInFunctionColumn].SelectionQueries.Add(pinSelection);
                                        }

                                        returnValue = false;
                                    }

                                    // Check no colors are entered in function column.
                                    if (leftColorKeyCache[tileCopy.FromNeedle - 1].Key != 0 ||
                                        rightColorKeyCache[tileCopy.FromNeedle - 1].Key != 0)
                                    {
                                        // Any non-zero front or rear color key in the function
                                        // column marks this row. It is reported after the needle
                                        // loop as part of a vertical run in that column.
                                        invalidColorInFunctionColumn = true;
                                        returnValue = false;
                                    }

                                    // Check if needle actions ids are valid in function column.
                                    // other version: the allowed needle actions are all another version's (KRC_NeedleAction_*); with an empty list every element would fail:
                                    // if (!allowedNeedleActionsInFunctionRows.Contains(leftNeedleActionIdCache[tileCopy.FromNeedle - 1]) ||
                                    //     !allowedNeedleActionsInFunctionRows.Contains(rightNeedleActionIdCache[tileCopy.FromNeedle - 1]))
                                    // {
                                    //     invalidNeedleActionInFunctionColumn = true;
                                    //     returnValue = false;
                                    // }

                                    delayedCastOffSymbolFound |= row.SymbolId == SymbolId.HorizontalBarSmall;
                                }

                                // Counts each symbol id seen so far in this row, including Clear.
                                // The search-row amount check therefore fires at the occurrence
                                // that exceeds the limit and at every later one. Example: with an
                                // allowed count of 2, the third and fourth occurrence are both
                                // flagged, but the first two are not.
                                var symbolCount = new Dictionary<SymbolId, int>();
                                // Horizontal spans, one per message kind, reset for every row.
                                // Each follows a run of neighbouring faulty needles so that a run
                                // becomes one selection.
                                PhxSpan<int> invalidNeedleActionInRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> yarnColorOnNeedleSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidSymbolInRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> colorNavigationalLineSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidSymbolInAttribRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidSymbolInRepeatRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidSymbolInSearchRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidSymbolAmountInSearchRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> wrongColorInSearchRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> colorInAllocationSymbolSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidSymbolInNeedleAllocationSearchRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidRangeMarkInRowSpanOfStitch = PhxSpan<int>.Empty;
                                PhxSpan<int> invalidSymbolsInDiveTailPhxSpan = PhxSpan<int>.Empty;
                                // Inclusive range over the tile's own needles. The function and
                                // repeat columns outside it are handled separately.
                                for (int pos = tileCopy.FromNeedle; pos <= tileCopy.ToNeedle; pos++)
                                {
                                    // Per-needle results. Each feeds the span of its message kind
                                    // at the end of this iteration.
                                    bool invalidNeedleActionInRow = false;
                                    bool yarnColorOnNeedle = false;
                                    bool tileAreaSymbolInSearchRow = false;
                                    bool multipleUseOfColor = false;
                                    bool invalidSymbolInAttribRow = false;
                                    bool invalidSymbolInRepeatRow = false;
                                    bool invalidSymbolInSearchRow = false;
                                    bool invalidSymbolAmountInSearchRow = false;
                                    bool wrongColorInSearchRow = false;
                                    bool colorInAllocationSymbol = false;
                                    bool invalidSymbolInNeedleAllocationSearchRow = false;
                                    bool invalidRangeMarkInRow = false;
                                    // Counting happens before any check, so symbolCount already
                                    // includes the current needle when the amount check compares
                                    // against it.
                                    if (symbolCount.ContainsKey(symbolIdCache[pos]))
                                    {
                                        symbolCount[symbolIdCache[pos]]++;
                                    }
                                    else
                                    {
                                        symbolCount.Add(symbolIdCache[pos], 1);
                                    }

                                    // Needle action check.
                                    if (row.SymbolId == SymbolId.AttribOccurrence ||
                                        row.SymbolId == SymbolId.RepeatOccurrence ||
                                        row.SymbolId == SymbolId.SearchOccurrence ||
                                        row.SymbolId == SymbolId.NeedleAllocationSearch)
                                    {
                                        // other version: the allowed needle actions are all another version's (KRC_NeedleAction_*); with an empty list every element would fail:
                                        // if (!allowedNeedleActionsInFunctionRows.Contains(leftNeedleActionIdCache[pos]) ||
                                        //     !allowedNeedleActionsInFunctionRows.Contains(rightNeedleActionIdCache[pos]))
                                        // {
                                        //     invalidNeedleActionInRow = true;
                                        //     returnValue = false;
                                        // }
                                    }
                                    else
                                    {
                                        if (true /* ((IRegionizedModuleData)Module).ModuleSubType != ModuleSubTypes.Links &&
                                            ((IRegionizedModuleData)Module).ModuleSubType != ModuleSubTypes.LinksMulti: other version */)
                                        {
                                            // In ordinary rows, a needle with a knitting action on
                                            // either bed must not carry a yarn color on either
                                            // side. One knitting side with one yarn-colored side
                                            // is enough to flag it.
                                            if (NeedleActionIdExtensionInData.IsKnitting(leftNeedleActionIdCache[pos]) ||
                                                NeedleActionIdExtensionInData.IsKnitting(rightNeedleActionIdCache[pos]))
                                            {
                                                if (leftColorKeyCache[pos].GetTableColorType() == TableColorTypes.YarnColor ||
                                                    rightColorKeyCache[pos].GetTableColorType() == TableColorTypes.YarnColor)
                                                {
                                                    yarnColorOnNeedle = true;
                                                    returnValue = false;
                                                }
                                            }
                                        }

                                        // In an ordinary row, any symbol that belongs to an
                                        // operating row or to the function column is out of place.
                                        // allowedSymbolsInAttribRow holds inclusive
                                        // FromSymbol..ToSymbol ranges compared as ushort values,
                                        // while the other sets are tested by membership.
                                        if (allowedSymbolsInAttribRow.Any(
                                                symbol => symbol.FromSymbol <= (ushort)symbolIdCache[pos] &&
                                                          symbol.ToSymbol >= (ushort)symbolIdCache[pos]) ||
                                            allowedSymbolsInNeedleAllocationSearchRow.Contains(symbolIdCache[pos]) ||
                                            allowedSymbolsInRepeatRow.Contains(symbolIdCache[pos]) ||
                                            allowedSymbolsInSearchRow.ContainsKey(symbolIdCache[pos]) ||
                                            allowedSymbolsInFunctionColumn.Contains(symbolIdCache[pos]))
                                        {
                                            tileAreaSymbolInSearchRow = true;
                                            returnValue = false;
                                        }

                                        if (doCheckJacFadeOutProperties && row.SymbolId == SymbolId.JacFadeOutOfTubelarNeedle)
                                        {
                                            // Uses the front color unless it is the Empty key, in
                                            // which case the rear color is taken, so a color on
                                            // either bed counts.
                                            Key16 leftAndRightColorKey = leftColorKeyCache[pos].Key == Key16.Empty.Key
                                                ? rightColorKeyCache[pos]
                                                : leftColorKeyCache[pos];

                                            if (leftAndRightColorKey.Key != Key16.Empty.Key)
                                            {
                                                // Only the first colored needle of the row is
                                                // examined. Once diamondKeyOfRow is set, later
                                                // needles in this row are not compared.
                                                if (diamondKeyOfRow.Key == Key16.Empty.Key)
                                                {
                                                    // save first diamond color in search row
                                                    diamondKeyOfRow = leftAndRightColorKey;

                                                    // check multiple use of same diamond key per search row
                                                    if (diamondFoundPerRepeat.Contains(leftAndRightColorKey))
                                                    {
                                                        // The same color already served as the diamond of an
                                                        // earlier JacFadeOutOfTubelarNeedle row since the
                                                        // last clearing row.
                                                        multipleUseOfColor = true;
                                                        returnValue = false;
                                                    }
                                                    else
                                                    {
                                                        diamondFoundPerRepeat.Add(leftAndRightColorKey);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (row.SymbolId == SymbolId.AttribOccurrence)
                                    {
                                        // Clear needles are ignored in the attribute row; every
                                        // other symbol must fall into one of the allowed ranges.
                                        if (symbolIdCache[pos] != SymbolId.Clear)
                                        {
                                            // Check if symbol is an allowed attribute row symbol.
                                            if (!allowedSymbolsInAttribRow.Any(
                                                    symbol => symbol.FromSymbol <= (ushort)symbolIdCache[pos] &&
                                                              symbol.ToSymbol >= (ushort)symbolIdCache[pos]))
                                            {
                                                invalidSymbolInAttribRow = true;
                                                returnValue = false;
                                            }
                                            else
                                            {
                                                (SymbolId, List<Position<uint>>) occurency = invalidMultipleOccurencyPositions.FirstOrDefault(a => a.Item1 == symbolIdCache[pos]);
                                                // FirstOrDefault on a list of tuples returns the
                                                // default tuple when nothing matches, and its
                                                // SymbolId converts to 0, which is the cue to create
                                                // a new entry.
                                                if ((ushort)occurency.Item1 == 0)
                                                {
                                                    occurency = (symbolIdCache[pos], new List<Position<uint>>());
                                                    // The tuple is stored by value, but its List is a
                                                    // reference type, so the Add on the next line also
                                                    // reaches the entry held in
                                                    // invalidMultipleOccurencyPositions.
                                                    invalidMultipleOccurencyPositions.Add(occurency);
                                                }

                                                // Positions are stored as ColumnId/RowId pairs,
                                                // ready for pins and point queries, not as needle
                                                // and row indices.
                                                occurency.Item2.Add(new Position<uint>(Module.StateData.GetColumnByIndex(pos).ColumnId, rowData.RowId));
                                            }
                                        }
                                    }
                                    else if (allowedSymbolsInAttribRow.Any(
                                        symbol => symbol.FromSymbol <= (ushort)symbolIdCache[pos] &&
                                        symbol.ToSymbol >= (ushort)symbolIdCache[pos]))
                                    {
                                        // An attribute symbol outside the attribute row is
                                        // reported as a tile-area symbol in the row.
                                        tileAreaSymbolInSearchRow = true;
                                        returnValue = false;
                                    }

                                    if (row.SymbolId == SymbolId.RepeatOccurrence)
                                    {
                                        // Check if symbol is an allowed repeat row symbol.
                                        if (symbolIdCache[pos] != SymbolId.Clear && !allowedSymbolsInRepeatRow.Contains(symbolIdCache[pos]))
                                        {
                                            invalidSymbolInRepeatRow = true;
                                            returnValue = false;
                                        }
                                        else if (symbolIdCache[pos] != SymbolId.Clear)
                                        {
                                            // Only valid symbols are collected, so an invalid
                                            // symbol never counts toward the one-repetition-symbol
                                            // rule.
                                            symbolFoundInRepeatRow.Add(symbolIdCache[pos]);
                                        }
                                    }
                                    else if (allowedSymbolsInRepeatRow.Contains(symbolIdCache[pos]))
                                    {
                                        // A repeat-row symbol outside the repeat row is reported
                                        // as a tile-area symbol.
                                        tileAreaSymbolInSearchRow = true;
                                        returnValue = false;
                                    }

                                    if (row.SymbolId == SymbolId.SearchOccurrence)
                                    {
                                        if (doCheckJacFadeOutProperties)
                                        {
                                            // With jac fade-out checks on, a search row must be
                                            // fully transparent: any color on either bed is wrong.
                                            wrongColorInSearchRow = leftColorKeyCache[pos].Key != transparentColorKeyCode || rightColorKeyCache[pos].Key != transparentColorKeyCode;
                                        }
                                        else if (leftColorKeyCache[pos].Key != transparentColorKeyCode && leftColorKeyCache[pos].GetTableColorType() != TableColorTypes.DefinitionColor &&
                                                 leftColorKeyCache[pos].GetTableColorType() != TableColorTypes.YarnCarrierColor &&
                                                 leftColorKeyCache[pos].GetTableColorType() != TableColorTypes.TechnicColor ||
                                                 rightColorKeyCache[pos].Key != transparentColorKeyCode &&
                                                 rightColorKeyCache[pos].GetTableColorType() != TableColorTypes.DefinitionColor &&
                                                 rightColorKeyCache[pos].GetTableColorType() != TableColorTypes.YarnCarrierColor &&
                                                 rightColorKeyCache[pos].GetTableColorType() != TableColorTypes.TechnicColor)
                                        {
                                            wrongColorInSearchRow = true;
                                        }

                                        if (wrongColorInSearchRow)
                                        {
                                            returnValue = false;
                                        }

                                        if (symbolIdCache[pos] != SymbolId.Clear)
                                        {
                                            // Check symbol.
                                            if (!allowedSymbolsInSearchRow.ContainsKey(symbolIdCache[pos]))
                                            {
                                                invalidSymbolInSearchRow = true;
                                                returnValue = false;
                                            }
                                            else
                                            {
                                                // Check symbol amount.
                                                if (symbolCount[symbolIdCache[pos]] > allowedSymbolsInSearchRow[symbolIdCache[pos]])
                                                {
                                                    invalidSymbolAmountInSearchRow = true;
                                                    returnValue = false;
                                                }
                                            }

                                            // Builds runs of neighbouring DiveTailCompensation
                                            // needles. A run grows when the needle is directly
                                            // after the run and its front color equals the
                                            // previous one, or both front colors are non-zero;
                                            // otherwise the run is closed and a new one starts.
                                            if (symbolIdCache[pos] == SymbolId.DiveTailCompensation)
                                            {
                                                if (invalidSymbolsInDiveTailPhxSpan == PhxSpan<int>.Empty)
                                                {
                                                    invalidSymbolsInDiveTailPhxSpan = new PhxSpan<int>(pos, 1);
                                                }
                                                else if (invalidSymbolsInDiveTailPhxSpan.Start + invalidSymbolsInDiveTailPhxSpan.Count == pos &&
                                                         (leftColorKeyCache[pos - 1].Key == leftColorKeyCache[pos].Key ||
                                                          leftColorKeyCache[pos - 1].Key != 0 && leftColorKeyCache[pos].Key != 0))
                                                {
                                                    invalidSymbolsInDiveTailPhxSpan.Count++;
                                                }
                                                else
                                                {
                                                    invalidSymbolsInDiveTailSpanList.Add(invalidSymbolsInDiveTailPhxSpan);
                                                    invalidSymbolsInDiveTailPhxSpan = new PhxSpan<int>(pos, 1);
                                                }
                                            }
                                            else if (invalidSymbolsInDiveTailPhxSpan != PhxSpan<int>.Empty)
                                            {
                                                invalidSymbolsInDiveTailSpanList.Add(invalidSymbolsInDiveTailPhxSpan);
                                                invalidSymbolsInDiveTailPhxSpan = PhxSpan<int>.Empty;
                                            }
                                        }
                                    }
                                    else if (allowedSymbolsInSearchRow.ContainsKey(symbolIdCache[pos]))
                                    {
                                        // A search-row symbol outside the search row is reported
                                        // as a tile-area symbol.
                                        tileAreaSymbolInSearchRow = true;
                                        returnValue = false;
                                    }

                                    if (row.SymbolId == SymbolId.NeedleAllocationSearch)
                                    {
                                        if (symbolIdCache[pos] == SymbolId.Clear)
                                        {
                                            // Moves on to the next needle without the span updates
                                            // below, so a Clear needle in such a row leaves any
                                            // open span untouched instead of closing it.
                                            continue;
                                        }

                                        if (allowedSymbolsInNeedleAllocationSearchRow.Contains(symbolIdCache[pos]))
                                        {
                                            // A needle with an allowed allocation symbol may carry
                                            // no range mark, or only one of the allowed allocation
                                            // marks; any other mark is reported as a color in the
                                            // allocation symbol.
                                            if (needleRangeMarkCache[pos] != NeedleRangeMark.Empty &&
                                                !allowedRangeMarksInNeedleAllocationSearchRow.Contains(needleRangeMarkCache[pos]))
                                            {
                                                colorInAllocationSymbol = true;
                                                returnValue = false;
                                            }
                                        }
                                        else
                                        {
                                            invalidSymbolInNeedleAllocationSearchRow = true;
                                            returnValue = false;
                                        }
                                    }
                                    else
                                    {
                                        // Outside needle-allocation rows, both the allocation
                                        // symbols and the allocation range marks are forbidden.
                                        if (allowedSymbolsInNeedleAllocationSearchRow.Contains(symbolIdCache[pos]))
                                        {
                                            tileAreaSymbolInSearchRow = true;
                                            returnValue = false;
                                        }

                                        if (allowedRangeMarksInNeedleAllocationSearchRow.Contains(needleRangeMarkCache[pos]))
                                        {
                                            invalidRangeMarkInRow = true;
                                            returnValue = false;
                                        }
                                    }

                                    // Called while the flag is set or a span is still open, so the
                                    // helper sees both the needles that extend a run and the first
                                    // clean needle after it. ToNeedle is passed as the end of the
                                    // range, and a template message with an empty selection is
                                    // supplied. The final false goes with needle positions inside
                                    // one row; the column checks further down pass true together
                                    // with row indices.
                                    if (invalidNeedleActionInRow || invalidNeedleActionInRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidNeedleActionInRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            invalidNeedleActionInRow,
                                            new KEC_InvalidNeedleActionInRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    // Yarn colors on knitting needles in ordinary rows form one
                                    // horizontal run per row.
                                    if (yarnColorOnNeedle || yarnColorOnNeedleSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref yarnColorOnNeedleSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            yarnColorOnNeedle,
                                            new KEC_YarnColorOnNeedleMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    // All tile-area symbols found in the wrong kind of row share
                                    // this single InvalidSymbolInRow span, whichever operating set
                                    // they came from.
                                    if (tileAreaSymbolInSearchRow || invalidSymbolInRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidSymbolInRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            tileAreaSymbolInSearchRow,
                                            new KEC_InvalidSymbolInRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    // The diamond-color reuse found in JacFadeOutOfTubelarNeedle
                                    // rows is reported through this span as
                                    // MultipleUseOfColorInVisRow.
                                    if (multipleUseOfColor || colorNavigationalLineSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref colorNavigationalLineSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            multipleUseOfColor,
                                            new KEC_MultipleUseOfColorInVisRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    if (invalidSymbolInAttribRow || invalidSymbolInAttribRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidSymbolInAttribRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            invalidSymbolInAttribRow,
                                            new KEC_InvalidSymbolInAttributeRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    if (invalidSymbolInRepeatRow || invalidSymbolInRepeatRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidSymbolInRepeatRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            invalidSymbolInRepeatRow,
                                            new KEC_InvalidSymbolInRepeatRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    // The span is fed from wrongColorInSearchRow, which is only
                                    // ever set inside search rows, so in other rows it can only
                                    // close a run.
                                    if (wrongColorInSearchRow || wrongColorInSearchRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref wrongColorInSearchRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            wrongColorInSearchRow,
                                            new KEC_WrongColorInSearchRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    if (invalidSymbolInSearchRow || invalidSymbolInSearchRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidSymbolInSearchRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            invalidSymbolInSearchRow,
                                            new KEC_InvalidSymbolInSearchRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    // Flags every needle past the allowed count, so consecutive
                                    // surplus symbols merge into one run.
                                    if (invalidSymbolAmountInSearchRow || invalidSymbolAmountInSearchRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidSymbolAmountInSearchRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            invalidSymbolAmountInSearchRow,
                                            new KEC_InvalidSymbolAmountInSearchRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    // This flag comes from the range-mark test in allocation rows,
                                    // not from a color buffer.
                                    if (colorInAllocationSymbol || colorInAllocationSymbolSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref colorInAllocationSymbolSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            colorInAllocationSymbol,
                                            new KEC_ColorInAllocationSymbolMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    if (invalidSymbolInNeedleAllocationSearchRow || invalidSymbolInNeedleAllocationSearchRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidSymbolInNeedleAllocationSearchRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            invalidSymbolInNeedleAllocationSearchRow,
                                            new KEC_InvalidSymbolInNeedleAllocationSearchRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }

                                    // Allocation range marks found outside allocation rows are
                                    // collected here.
                                    if (invalidRangeMarkInRow || invalidRangeMarkInRowSpanOfStitch != PhxSpan<int>.Empty)
                                    {
                                        AdjustSelectionSpanOfMessage(
                                            ref invalidRangeMarkInRowSpanOfStitch,
                                            tileCopy.ToNeedle,
                                            pos,
                                            rowData.RowId,
                                            invalidRangeMarkInRow,
                                            new KEC_InvalidRangeMarkInRowMessage(Module.StateData, string.Empty, default),
                                            false);
                                    }
                                }

                                // Closes the run that was still open at the tile's right edge, so
                                // the list holds every run of this row.
                                if (invalidSymbolsInDiveTailPhxSpan != PhxSpan<int>.Empty)
                                {
                                    invalidSymbolsInDiveTailSpanList.Add(invalidSymbolsInDiveTailPhxSpan);
                                }

                                foreach (PhxSpan<int> diveTailSpan in invalidSymbolsInDiveTailSpanList)
                                {
                                    // Groups the front color keys of the run. One group means
                                    // every needle shares a color; more than one group means the
                                    // run mixed colors. Example: keys 5,5,5 give one non-zero
                                    // group and no message; 0,0 give
                                    // KEC_BindOffSymbolsWithoutColor; 5,7 give
                                    // KEC_BindOffSymbolsWithDifferentColors.
                                    List<IGrouping<Key16, Key16>> groupResult = leftColorKeyCache.Skip(diveTailSpan.Start)
                                        .Take(diveTailSpan.Count)
                                        .GroupBy(colorKey => colorKey)
                                        .ToList();
                                    if (groupResult.Count == 1)
                                    {
                                        // A single group that is non-zero is accepted silently;
                                        // only the all-zero case is reported.
                                        if (groupResult.First().Key.Key == 0)
                                        {
                                            uint columnId1 = Module.StateData.GetColumnByIndex(diveTailSpan.Start).ColumnId;
                                            uint columnId2 =
                                                Module.StateData.GetColumnByIndex(
                                                    diveTailSpan.Start +
                                                    diveTailSpan.Count - 1).ColumnId;
                                            (uint?, uint, ControlDataKind?) pinPosition = new(columnId1, rowData.RowId, default);
                                            // The selection covers the run horizontally within
                                            // this row, and the pin sits on its first needle.
                                            string pinSelection = searchSyntaxGenerator.SearchRectangleById(
                                                columnId1,
                                                rowData.RowId,
                                                columnId2,
                                                rowData.RowId);
                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_BindOffSymbolsWithoutColor))
                                            {
                                                IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                                List<string> pinSelectionList = new List<string> { pinSelection };
                                                kecErrorMessages[KECheckMessageKind.KEC_BindOffSymbolsWithoutColor] = new KEC_BindOffSymbolsWithoutColorMessage(
                                                    Module.StateData,
                                                    pinSelectionList,
                                                    pinPositionList);
                                            }
                                            else
                                            {
                                                kecErrorMessages[KECheckMessageKind.KEC_BindOffSymbolsWithoutColor].PinPositions.Add(pinPosition);
                                                kecErrorMessages[KECheckMessageKind.KEC_BindOffSymbolsWithoutColor].SelectionQueries.Add(pinSelection);
                                            }

                                            returnValue = false;
                                        }
                                    }
                                    else
                                    {
                                        // Different colors are possible because a run also grows
                                        // whenever both neighbouring front colors are non-zero,
                                        // even when they differ.
                                        uint columnId1 = Module.StateData.GetColumnByIndex(diveTailSpan.Start).ColumnId;
                                        uint columnId2 =
                                            Module.StateData.GetColumnByIndex(
                                                diveTailSpan.Start +
                                                diveTailSpan.Count - 1).ColumnId;
                                        (uint?, uint, ControlDataKind?) pinPosition = new(columnId1, rowData.RowId, default);
                                        string pinSelection = searchSyntaxGenerator.SearchRectangleById(
                                            columnId1,
                                            rowData.RowId,
                                            columnId2,
                                            rowData.RowId);
                                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors))
                                        {
                                            IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                            List<string> pinSelectionList = new List<string> { pinSelection };
                                            kecErrorMessages[KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors] = new KEC_BindOffSymbolsWithDifferentColorsMessage(
                                                Module.StateData,
                                                pinSelectionList,
                                                pinPositionList);
                                        }
                                        else
                                        {
                                            kecErrorMessages[KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors].PinPositions.Add(pinPosition);
                                            kecErrorMessages[KECheckMessageKind.KEC_BindOffSymbolsWithDifferentColors].SelectionQueries.Add(pinSelection);
                                        }

                                        returnValue = false;
                                    }
                                }

                                // Do we have a repeat column?
                                if (tileCopy.RepeatColumnIndex != -1)
                                {
                                    if (row.SymbolId == SymbolId.RepeatOccurrence ||
                                        row.SymbolId == SymbolId.AttribOccurrence)
                                    {
                                        // Repeat and attribute rows stop here, so they get no
                                        // repeat-column, transfer/knitting or function-column span
                                        // updates; this also leaves open column spans unchanged
                                        // for these rows.
                                        continue;
                                    }

                                    // Yes => check the symbol in the repeat column.
                                    if (symbolIdCache[tileCopy.RepeatColumnIndex] != SymbolId.Clear &&
                                        !allowedSymbolsInRepeatColumn.Any(
                                            symbol => symbol.FromSymbol <= (ushort)symbolIdCache[tileCopy.RepeatColumnIndex] &&
                                                      symbol.ToSymbol >= (ushort)symbolIdCache[tileCopy.RepeatColumnIndex]))
                                    {
                                        // The repeat column may be Clear or hold a symbol inside
                                        // one of the inclusive ranges of
                                        // allowedSymbolsInRepeatColumn.
                                        invalidSymbolInRepeatColumn = true;
                                        returnValue = false;
                                    }

                                    // Check if needle actions ids are valid.
                                    // other version: the allowed needle actions are all another version's (KRC_NeedleAction_*); with an empty list every element would fail:
                                    // if (!allowedNeedleActionsInFunctionColumns.Contains(leftNeedleActionIdCache[tileCopy.RepeatColumnIndex]) ||
                                    //     !allowedNeedleActionsInFunctionColumns.Contains(rightNeedleActionIdCache[tileCopy.RepeatColumnIndex]))
                                    // {
                                    //     invalidNeedleActionInRepeatColumn = true;
                                    //     returnValue = false;
                                    // }
                                }

                                // Ordinary rows must not mix transfer and knitting actions across
                                // the tile's needles. The helper reports through its out parameter
                                // the needle used for the pin, while the selection spans the full
                                // tile width in this row.
                                if (row.SymbolId != SymbolId.SearchOccurrence && row.SymbolId != SymbolId.AttribOccurrence &&
                                    row.SymbolId != SymbolId.RepeatOccurrence && row.SymbolId != SymbolId.NeedleAllocationSearch &&
                                    !CheckIfTransferAndKnittingOnSameRow(rowIndex, tileCopy.FromNeedle, tileCopy.ToNeedle, out int noNeedleActionNeedle))
                                {
                                    uint columnId1 = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle).ColumnId;
                                    uint columnId2 = Module.StateData.GetColumnByIndex(tileCopy.ToNeedle).ColumnId;
                                    uint columnId3 = Module.StateData.GetColumnByIndex(noNeedleActionNeedle).ColumnId;
                                    (uint?, uint, ControlDataKind?) pinPosition = new(columnId3, rowData.RowId, default);
                                    string pinSelection = searchSyntaxGenerator.SearchRectangleById(columnId1, rowData.RowId, columnId2, rowData.RowId);
                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow))
                                    {
                                        IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                        List<string> pinSelectionList = new List<string> { pinSelection };
                                        kecErrorMessages[KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow] = new KEC_KnittingAndTransferNeedleActionInSameRowMessage(Module.StateData, pinSelectionList, pinPositionList);
                                    }
                                    else
                                    {
                                        kecErrorMessages[KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow].PinPositions.Add(pinPosition);
                                        kecErrorMessages[KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow].SelectionQueries.Add(pinSelection);
                                    }

                                    returnValue = false;
                                }

                                // Vertical runs in the repeat column: lastIndex bounds the run,
                                // the row index is the position, and the column's id is fixed. The
                                // true flag marks the run as running down a column.
                                if (invalidSymbolInRepeatColumn || invalidSymbolInRepeatColumnSpan != PhxSpan<int>.Empty)
                                {
                                    uint columnId = Module.StateData.GetColumnByIndex(tileCopy.RepeatColumnIndex).ColumnId;
                                    AdjustSelectionSpanOfMessage(
                                        ref invalidSymbolInRepeatColumnSpan,
                                        lastIndex,
                                        rowData.RowIndex,
                                        columnId,
                                        invalidSymbolInRepeatColumn,
                                        new KEC_InvalidSymbolInRepeatColumnMessage(Module.StateData, string.Empty, default),
                                        true);
                                }

                                if (invalidNeedleActionInRepeatColumn || invalidNeedleActionInRepeatColumnSpan != PhxSpan<int>.Empty)
                                {
                                    uint columnId = Module.StateData.GetColumnByIndex(tileCopy.RepeatColumnIndex).ColumnId;
                                    AdjustSelectionSpanOfMessage(
                                        ref invalidNeedleActionInRepeatColumnSpan,
                                        lastIndex,
                                        rowData.RowIndex,
                                        columnId,
                                        invalidNeedleActionInRepeatColumn,
                                        new KEC_InvalidNeedleActionInRepeatColumnMessage(Module.StateData, string.Empty, default),
                                        true);
                                }

                                // Function-column color faults form vertical runs in column
                                // FromNeedle - 1 across the tile's rows.
                                if (invalidColorInFunctionColumn || invalidColorInFunctionColumnSpan != PhxSpan<int>.Empty)
                                {
                                    uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                    AdjustSelectionSpanOfMessage(
                                        ref invalidColorInFunctionColumnSpan,
                                        lastIndex,
                                        rowData.RowIndex,
                                        columnId,
                                        invalidColorInFunctionColumn,
                                        new KEC_InvalidColorInFunctionColumnMessage(Module.StateData, string.Empty, default),
                                        true);
                                }

                                // Same column and run handling as the color check above, for
                                // needle actions in the function column.
                                if (invalidNeedleActionInFunctionColumn || invalidNeedleActionInFunctionColumnSpan != PhxSpan<int>.Empty)
                                {
                                    uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                    AdjustSelectionSpanOfMessage(
                                        ref invalidNeedleActionInFunctionColumnSpan,
                                        lastIndex,
                                        rowData.RowIndex,
                                        columnId,
                                        invalidNeedleActionInFunctionColumn,
                                        new KEC_InvalidNeedleActionInFunctionColumnMessage(Module.StateData, string.Empty, default),
                                        true);
                                }
                            }
                        }

                        // Runs once per tile after all its rows. Each symbol that appeared at two
                        // or more attribute-row positions is reported at every one of those
                        // positions as a separate point. Example: a symbol at two columns gives
                        // two pins.
                        foreach ((SymbolId symbolId, List<Position<uint>> positions) in invalidMultipleOccurencyPositions.Where(a => a.Item2.Count > 1))
                        {
                            returnValue = false;
                            foreach (Position<uint> position in positions)
                            {
                                (uint?, uint, ControlDataKind?) pinPosition = new(position.X, position.Y, default);
                                string pinSelection = searchSyntaxGenerator.SearchPointById(position.X, position.Y);
                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_MultipleOccurencyOfSymbol))
                                {
                                    IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                    List<string> pinSelectionList = new List<string> { pinSelection };
                                    kecErrorMessages[KECheckMessageKind.KEC_MultipleOccurencyOfSymbol] = new KEC_MultipleOccurencyOfSymbolMessage(
                                        Module.StateData,
                                        pinSelectionList,
                                        pinPositionList);
                                }
                                else
                                {
                                    kecErrorMessages[KECheckMessageKind.KEC_MultipleOccurencyOfSymbol].PinPositions.Add(pinPosition);
                                    kecErrorMessages[KECheckMessageKind.KEC_MultipleOccurencyOfSymbol].SelectionQueries.Add(pinSelection);
                                }
                            }
                        }

                        // Check locations of search and repeat areas.
                        if (doCheckRepeatAndSearchRanges && !CheckRepeatAndSearchRanges(tileCopy, repeatRowId))
                        {
                            // repeatRowId is 0 here when the tile has no repeat row.
                            returnValue = false;
                        }

                        // Either all operating rows or none.
                        if (attribRowFound != repeatRowFound || attribRowFound != searchRowFound)
                        {
                            // The two comparisons together require all three flags to be equal.
                            // Example: attribute and repeat rows present but no search row makes
                            // the second comparison differ. The pin sits in the function column on
                            // the tile's first row.
                            uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                            IRowData rowData = Module.StateData.GetRowByIndex(firstIndex);
                            (uint?, uint, ControlDataKind?) pinPosition = new(columnId, rowData.RowId, default);
                            string pinSelection = searchSyntaxGenerator.SearchPointById(columnId, rowData.RowId);
                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_OperatingSymbolsAllOrNone))
                            {
                                IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                List<string> pinSelectionList = new List<string> { pinSelection };
                                kecErrorMessages[KECheckMessageKind.KEC_OperatingSymbolsAllOrNone] = new KEC_OperatingSymbolsAllOrNoneMessage(Module.StateData, pinSelectionList, pinPositionList);
                            }
                            else
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_OperatingSymbolsAllOrNone].PinPositions.Add(pinPosition);
                                kecErrorMessages[KECheckMessageKind.KEC_OperatingSymbolsAllOrNone].SelectionQueries.Add(pinSelection);
                            }

                            returnValue = false;
                        }

                        // Inclusive needle range turned into start and count. Example: FromNeedle
                        // 10 and ToNeedle 19 give a span starting at 10 with count 10.
                        var stitchRangeInModule = new PhxSpan<int>(tile.FromNeedle, tile.ToNeedle - tile.FromNeedle + 1);
                        // Checks only this tile's rows and needle range against the range marks
                        // gathered so far in rowRangeList.
                        if (doCheckNeedleRangeMarks && !CheckNeedleRangeMarkAreas(firstIndex, lastIndex, rowRangeList, new[] { stitchRangeInModule }))
                        {
                            returnValue = false;
                        }

                        if (doCheckDelayedCastOff)
                        {
                            // A delayed cast-off definition exists but this tile has no
                            // HorizontalBarSmall in its function column. This test runs for every
                            // tile, and the selection falls back to row id 0 when the tile had no
                            // bind-off rows.
                            if (definitionOfDelayedCastOffAvailable && !delayedCastOffSymbolFound)
                            {
                                // Without a function column the symbol cannot be present at all,
                                // so the tile is reported as missing its function column, pinned
                                // at its first needle.
                                if (!tileCopy.IsFunctionColumnAvailable)
                                {
                                    uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle).ColumnId;
                                    (uint?, uint, ControlDataKind?) pinPosition = new(columnId, firstRowIdOfBindOffRows, default);
                                    string pinSelection = searchSyntaxGenerator.SearchRectangleById(columnId, firstRowIdOfBindOffRows, columnId, lastRowIdOfBindOffRows);
                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_DelayedCastOffMissingFunctionColumn))
                                    {
                                        IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                        List<string> pinSelectionList = new List<string> { pinSelection };
                                        kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingFunctionColumn] = new KEC_DelayedCastOffMissingFunctionColumnMessage(
                                            Module.StateData,
                                            pinSelectionList,
                                            pinPositionList);
                                    }
                                    else
                                    {
                                        kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingFunctionColumn].PinPositions.Add(pinPosition);
                                        kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingFunctionColumn].SelectionQueries.Add(pinSelection);
                                    }
                                }
                                else
                                {
                                    // With a function column, the symbol itself is missing, and
                                    // the pin goes into that column.
                                    uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                    (uint?, uint, ControlDataKind?) pinPosition = new(columnId, firstRowIdOfBindOffRows, default);
                                    string pinSelection = searchSyntaxGenerator.SearchRectangleById(columnId, firstRowIdOfBindOffRows, columnId, lastRowIdOfBindOffRows);
                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_DelayedCastOffMissingSymbol))
                                    {
                                        IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                        List<string> pinSelectionList = new List<string> { pinSelection };
                                        kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingSymbol] = new KEC_DelayedCastOffMissingSymbolMessage(
                                            Module.StateData,
                                            pinSelectionList,
                                            pinPositionList);
                                    }
                                    else
                                    {
                                        kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingSymbol].PinPositions.Add(pinPosition);
                                        kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingSymbol].SelectionQueries.Add(pinSelection);
                                    }
                                }

                                returnValue = false;
                            }

                            // The symbol is present but the module defines no delayed cast-off for
                            // bind-off modules, or the check is switched off.
                            if (!definitionOfDelayedCastOffAvailable && delayedCastOffSymbolFound)
                            {
                                uint columnId = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle - 1).ColumnId;
                                (uint?, uint, ControlDataKind?) pinPosition = new(columnId, firstRowIdOfBindOffRows, default);
                                string pinSelection = searchSyntaxGenerator.SearchRectangleById(columnId, firstRowIdOfBindOffRows, columnId, lastRowIdOfBindOffRows);
                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_DelayedCastOffMissingValue))
                                {
                                    IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                    List<string> pinSelectionList = new List<string> { pinSelection };
                                    kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingValue] = new KEC_DelayedCastOffMissingValueMessage(Module.StateData, pinSelectionList, pinPositionList);
                                }
                                else
                                {
                                    kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingValue].PinPositions.Add(pinPosition);
                                    kecErrorMessages[KECheckMessageKind.KEC_DelayedCastOffMissingValue].SelectionQueries.Add(pinSelection);
                                }

                                returnValue = false;
                            }
                        }

                        if (doCheckJacFadeOutProperties)
                        {
                            // The set holds distinct valid symbols, so the same symbol repeated
                            // across the repeat row counts once. Two different symbols trigger the
                            // message, which selects the whole repeat row across the tile.
                            if (symbolFoundInRepeatRow.Count > 1)
                            {
                                uint columnId1 = Module.StateData.GetColumnByIndex(tileCopy.FromNeedle).ColumnId;
                                uint columnId2 = Module.StateData.GetColumnByIndex(tileCopy.ToNeedle).ColumnId;
                                (uint?, uint, ControlDataKind?) pinPosition = new(columnId1, repeatRowId, default);
                                string pinSelection = searchSyntaxGenerator.SearchRectangleById(columnId1, repeatRowId, columnId2, repeatRowId);
                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_OnlyOneRepetitionSymbolAllowed))
                                {
                                    IEnumerable<(uint?, uint, ControlDataKind?)> pinPositionList = new List<(uint?, uint, ControlDataKind?)> { pinPosition };
                                    List<string> pinSelectionList = new List<string> { pinSelection };
                                    kecErrorMessages[KECheckMessageKind.KEC_OnlyOneRepetitionSymbolAllowed] = new KEC_OnlyOneRepetitionSymbolAllowedMessage(Module.StateData, pinSelectionList, pinPositionList);
                                }
                                else
                                {
                                    kecErrorMessages[KECheckMessageKind.KEC_OnlyOneRepetitionSymbolAllowed].PinPositions.Add(pinPosition);
                                    kecErrorMessages[KECheckMessageKind.KEC_OnlyOneRepetitionSymbolAllowed].SelectionQueries.Add(pinSelection);
                                }

                                returnValue = false;
                            }
                        }

                        // Runs for every non-empty tile with the tile's own row and needle bounds,
                        // independent of the flags above.
                        if (!CheckS0Rows(firstIndex, lastIndex, tile.FromNeedle, tile.ToNeedle))
                        {
                            returnValue = false;
                        }
                    }
                }

                // Check the rest of the module elements for possible errors.
                if (!CheckControlDataForValidEntries(moduleRegion.FirstRow, moduleRegion.LastRow))
                {
                    // Runs once per region after all its tiles, on the region's first and last
                    // row.
                    returnValue = false;
                }
            }

            // False if any tile, helper or region check failed; the collected messages remain in
            // kecErrorMessages for the caller.
            return returnValue;
        }
    }
}
