/*
 * Scans the module's state rows for repeat markers and turns each marked column range, with the
 * run of rows around it, into a numbered KeTileItem. CalculateUiFrames stores the module and
 * rebuilds the list from scratch, so AllKeTiles reflects only the latest call. Rows are grouped by
 * RegionOrSinglePatternKey, and each repeat row in a group is scanned needle by needle. A range
 * opens at a marker and closes at an End symbol, at a second marker or at the last needle. For
 * each range the code walks backward and then forward through neighbouring rows of the same
 * region. The symbol in the start column and the front needle actions decide which rows the tile
 * collects and where it stops.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

/// <summary>
/// Ke tiles are the representation of rows that are repeated. These rows must always be between "ke markers".
/// A tile can represent just one row, the marker is no real ke, just a instruction that the used must take care of something..
/// See also KeTile
/// </summary>
internal class KeTiles : IKeTiles
{
    /// <summary>
    /// Holds the tiles from the last CalculateUiFrames call and is empty until it has run.
    /// </summary>
    public IReadOnlyList<IKeTileItem> AllKeTiles => keTiles;

    /// <inheritdoc />
    public void CalculateUiFrames(IModuleData ke)
    {
        // The module must be stored before InitKeTiles, which reads its StateData. Clearing first
        // means a repeated call replaces the tiles rather than appending to them.
        module = ke;
        keTiles.Clear();
        InitKeTiles();
    }

    /// <summary>
    /// Create tiles for all ke's.
    /// </summary>
    private void InitKeTiles()
    {
        // Declared outside the region loop, so it keeps the start column of the most recent
        // marker. Its symbols decide which rows join a tile.
        var columnIndex = 0;

        // prepare the ketiles
        foreach (var regionRows in module.StateData.Rows.GroupBy(a => a.RegionOrSinglePatternKey)) 
        {
            // Only repeat rows are scanned for markers, but the row walks below move through
            // neighbouring rows and use the region key to stay inside the group.
            var regionRepeatRows = regionRows.Where(a => a.IsRepeatRow()).ToList();
            if (regionRepeatRows.Count == 0)
            {
                // no repeats found
                continue;
            }

            // Per-region accumulators for the tile under construction. They are cleared each time
            // a tile is emitted.
            var tileKeRowIndexes = new List<int>();
            var keStartPositionIndex = 0;
            var keTileKind = KeTileKind.Undefined;
            var keTileRowInfos = new List<KeTileRowInfo>();

            foreach (var currentRow in regionRepeatRows)
            {
                var inRepeat = false;
                var endOfRepeat = false;
                ((IRowData)currentRow).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIdsInCurrentRow);
                // The region key of the scanned row. Both row walks stop at a row whose key
                // differs.
                var repeatIsDefinedForPattern = currentRow.RegionOrSinglePatternKey.Key;
                for (var needleIndex = 0; needleIndex < module.StateData.NrOfNeedles; needleIndex++)
                {
                    if (symbolIdsInCurrentRow[needleIndex] == SymbolId.KePattern_Marker)
                    {
                        // this is a marker we need to start a repeat session
                        if (inRepeat)
                        {
                            // there is already another "ke-pattern-marker" symbol in the current row: invalid!!!!
                            endOfRepeat = true;
                            keTileKind = KeTileKind.InvalidTile;
                            // Stepping back one needle makes the tile end just before the second
                            // marker. The loop's increment then revisits that marker with inRepeat
                            // false, so it opens a new repeat. Example: markers at needles 3 and 7
                            // with no End give an InvalidTile over columns 3..6, then a new range
                            // starting at 7.
                            needleIndex--;
                        }
                        else
                        {
                            keStartPositionIndex = needleIndex;
                            inRepeat = true;
                            keTileKind = KeTileKind.Undefined;
                            columnIndex = keStartPositionIndex;
                        }
                    }
                    else if (symbolIdsInCurrentRow[needleIndex] == SymbolId.KePattern_End)
                    {
                        // this is the end of the repeat
                        endOfRepeat = true;
                    }
                    else if (inRepeat && needleIndex == module.StateData.NrOfNeedles - 1)
                    {
                        // end of the row
                        endOfRepeat = true;
                    }

                    // Needles are passed over until something closes the open range.
                    if (!endOfRepeat)
                    {
                        continue;
                    }

                    // we need to find the repeat row that is even/odd defined to refer to the correct row/symbol
                    // we start with the first repeat
                    // the symbol is always the top symbol
                    // the tile is then build between the first and the current repeat
                    if (inRepeat)
                    {
                        // This is the End symbol's column, the last needle, or the column before a
                        // second marker.
                        var endNeedleIndex = needleIndex;
                        inRepeat = false;
                        endOfRepeat = false;

                        var endColumnIndex = endNeedleIndex;
                        var firstRow = currentRow;
                        // Walks upward until a row is empty or no-needle in the start column,
                        // carries another marker there, or belongs to another region. That
                        // stopping row is not part of the tile, and the forward walk begins after
                        // it.
                        while ((firstRow = ((IStateDataBase)module.StateData).GetPreviousRow(firstRow)) != null)
                        {
                            if (firstRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[columnIndex] <= SymbolId.EmptyNeedleNotKnitted || firstRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[columnIndex] == SymbolId.CylinderNoNeedle || firstRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[columnIndex] == SymbolId.KePattern_Marker || repeatIsDefinedForPattern != firstRow.RegionOrSinglePatternKey.Key)
                            {
                                break;
                            }
                        }

                        // With no stopping row above, the run reaches the top, so the region's
                        // first row becomes the start. It is added only when its start-column
                        // symbol is non-empty and not CylinderNoNeedle, because the forward walk
                        // begins after it.
                        if (firstRow == null)
                        {
                            firstRow = regionRows.First();
                            firstRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] repeatSymbolIds);
                            if (repeatSymbolIds[columnIndex] > SymbolId.EmptyNeedleNotKnitted && repeatSymbolIds[columnIndex] != SymbolId.CylinderNoNeedle)
                            {
                                tileKeRowIndexes.Add(firstRow.RowIndex);
                                var keTileRowInfo = new KeTileRowInfo { RowId = firstRow.RowId, SymbolId = repeatSymbolIds[columnIndex] };
                                keTileRowInfos.Add(keTileRowInfo);
                            }
                        }

                        // find next row that has the same pattern begin
                        while ((firstRow = ((IStateDataBase)module.StateData).GetNextRow(firstRow)) != null)
                        {
                            if (repeatIsDefinedForPattern != firstRow.RegionOrSinglePatternKey.Key)
                            {
                                break;
                            }

                            firstRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] repeatSymbolIds);
                            // Undefined, marker and KePattern_Undefined symbols bypass the blank
                            // test, so such rows are always added to the tile.
                            if (repeatSymbolIds[columnIndex] != SymbolId.Undefined && repeatSymbolIds[columnIndex] != SymbolId.KePattern_Marker && repeatSymbolIds[columnIndex] != SymbolId.KePattern_Undefined)
                            {
                                if (repeatSymbolIds[columnIndex] <= SymbolId.EmptyNeedleNotKnitted || repeatSymbolIds[columnIndex] == SymbolId.CylinderNoNeedle)
                                {
                                    firstRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] needleActions);
                                    var doSkipRow = true;
                                    // A row ends the tile only if every needle from the start
                                    // column through endNeedleIndex has an empty or no-needle
                                    // symbol and a front action that is empty or NANot. One
                                    // visible symbol or action keeps the row in the tile.
                                    for (var i = columnIndex; i <= endNeedleIndex; i++)
                                    {
                                        if ((repeatSymbolIds[i] > SymbolId.EmptyNeedleNotKnitted && repeatSymbolIds[i] != SymbolId.CylinderNoNeedle) || !needleActions[i].IsEmptyOrNANot())
                                        {
                                            // tile does not have an empty needleaction or non empty symbol
                                            doSkipRow = false;
                                            break;
                                        }
                                    }

                                    if (doSkipRow)
                                    {
                                        // from this row all needle actions are empty & non empty symbol -> invisible ke tile is build
                                        tileKeRowIndexes.Sort();
                                        // ToList copies the row infos because the accumulator is
                                        // cleared right after.
                                        var keTileItem = new KeTileItem { StartPositionId = new Position<uint>(module.StateData.GetColumnByIndex(keStartPositionIndex).ColumnId, module.StateData.GetRowByIndex(tileKeRowIndexes.First()).RowId), EndPositionId = new Position<uint>(module.StateData.GetColumnByIndex(endColumnIndex).ColumnId, module.StateData.GetRowByIndex(tileKeRowIndexes.Last()).RowId), KeTileKind = keTileKind, KeTileRowInfos = keTileRowInfos.ToList() };
                                        keTiles.Add(keTileItem);
                                        tileKeRowIndexes.Clear();
                                        keTileRowInfos.Clear();
                                        keStartPositionIndex = 0;
                                        endColumnIndex = module.StateData.NrOfNeedles - 1;
                                        // Breaking here leaves the blank row out. The emptied
                                        // lists keep the check below from emitting the same tile a
                                        // second time.
                                        break;
                                    }
                                }
                            }

                            // Each collected row records the symbol found in the start column.
                            tileKeRowIndexes.Add(firstRow.RowIndex);
                            var keTileRowInfo = new KeTileRowInfo { RowId = firstRow.RowId, SymbolId = repeatSymbolIds[columnIndex] };
                            keTileRowInfos.Add(keTileRowInfo);
                        }

                        // Reached when the forward walk hit a region change or the end of the rows
                        // without meeting a blank row.
                        if (tileKeRowIndexes.Any())
                        {
                            tileKeRowIndexes.Sort();
                            var keTileItem = new KeTileItem { StartPositionId = new Position<uint>(module.StateData.GetColumnByIndex(keStartPositionIndex).ColumnId, module.StateData.GetRowByIndex(tileKeRowIndexes.First()).RowId), EndPositionId = new Position<uint>(module.StateData.GetColumnByIndex(endColumnIndex).ColumnId, module.StateData.GetRowByIndex(tileKeRowIndexes.Last()).RowId), KeTileKind = keTileKind, KeTileRowInfos = keTileRowInfos.ToList() };
                            keTiles.Add(keTileItem);
                            tileKeRowIndexes.Clear();
                            keTileRowInfos.Clear();
                        }
                    }
                }
            }
        }

        var tileNumber = 0;
        // Numbers run 0, 1, 2 and so on in creation order, across all regions.
        keTiles.ForEach(keTileItem => keTileItem.Number = tileNumber++);
    }

    /// <summary>
    /// Owned and rebuilt by CalculateUiFrames, and exposed read-only through AllKeTiles.
    /// </summary>
    private readonly List<KeTileItem> keTiles = new();
    /// <summary>
    /// Assigned by CalculateUiFrames, and InitKeTiles depends on it being set.
    /// </summary>
    private IModuleData module;
}
