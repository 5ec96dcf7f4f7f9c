/*
 * Groups a knit element tile's rows into visual rows: a cursor row plus the execute-block rows
 * attached to it. Attached rows are inserts, skips, needle-allocation search rows and row
 * overwrites, and the result keeps tile order. GetVisRowRange finds the tile entry at or before a
 * row index and collects neighbours according to where an overwrite row sits relative to the
 * cursor. It also reports, through lastRowIndex, the last row the group covers. GetVisualRowCount
 * and GetVisualRowInTile walk the tile by calling GetVisRowRange repeatedly and jumping past each
 * reported last row, so every group is visited once; the count is cached on the tile per
 * logicalFlag. The remaining members convert visual row numbers or wrap rows in RowInfoData
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Technic
{
    internal partial class KEInsert : IKEInsert
    {

        /// <summary>
        /// Gets technic lines from Knit Element within given tile depending on RowType.
        /// </summary>
        public IList<Data.PatternData.State.IRowData> GetVisRowRange(
            Data.PatternData.State.IStateDataBase stateData,
            Data.PatternData.State.KeTile keTile,
            int rowIndex,
            RowDataType rowType,
            out int lastRowIndex)
        {
            // Set before any early return, so every null result comes with lastRowIndex -1.
            lastRowIndex = -1;

            if (stateData == null || keTile == null)
            {
                return null;
            }

            var rowList = keTile?.RowList?.ToArray();
            if (rowList == null)
            {
                return null;
            }

            // This is a reference comparison: the state data passed in must be the same instance
            // the tile holds, otherwise nothing is returned.
            if (stateData != keTile?.StateData)
            {
                return null;
            }

            // ** Search row index **
            int rIdx = Array.FindIndex(rowList, i => i.RowIndex == rowIndex);

            // With no exact match, the last list entry whose index lies below rowIndex is used;
            // e.g. entries 10, 11, 14 and rowIndex 13 select the entry for 11. A rowIndex below
            // every entry ends with null.
            if (-1 == rIdx)
            {
                rIdx = Array.FindLastIndex(rowList, i => i.RowIndex < rowIndex);
            }

            if (-1 == rIdx)
            {
                return null;
            }
            // The row object itself always comes from stateData; the tile list only supplies
            // indices and symbols.
            var currentRow = stateData.GetRowByIndex(rowList[rIdx].RowIndex);

            // Return all visual rows including the composite tile rows
            if (false /* other version: ModuleTypes.CTI == keTile.ModuleType */)
            {
                var rows = GetVisRowRange(keTile.StateData, currentRow.RowId, rowType, out var lastRow);
                lastRowIndex = lastRow;
                return rows;
            }

            var rv = new List<Data.PatternData.State.IRowData>();

            // rowType is treated as a bit mask, and the design and technic flags are tested
            // separately against the cursor row.
            if (((int)RowDataType.DesignRowType & (int)rowType) != 0 && currentRow.IsDesignRow)
            {
                rv.Add(currentRow);
            }

            if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
            {
                rv.Add(currentRow);
            }

            // A group holding only the cursor row reports the cursor's own index as its last row.
            lastRowIndex = currentRow.RowIndex;

            // Search, repeat and attribute rows are single visual rows and never gather
            // neighbours.
            if (rowList[rIdx].SymbolId.IsSearchRow()
                || rowList[rIdx].SymbolId.IsRepeatRow()
                || rowList[rIdx].SymbolId.IsAttributeRow())
            {
                return rv;
            }

            // The first execute symbol in the tile marks the top of the execute block; without
            // one, only the cursor row is returned.
            var idxExecute = Array.FindIndex(rowList, i => i.SymbolId.IsExecuteRowSymbol());

            if (-1 == idxExecute)
            {
                return rv;
            }

            // Check if the row above execute row is a Normal Search Needle Alloc Row
            if (0 <= idxExecute - 1 && rowList[idxExecute - 1].SymbolId.IsSearchRowNeedleAllocation())
            {
                // Moving the start up one row makes the needle-allocation row part of the block,
                // so the upward scans below may reach it.
                idxExecute--;
            }

            // orgRowOverwriteIndex starts as a copy of the first overwrite or overwrite-ref
            // position. The branch for a cursor below that row may move it or set it to -1.
            var idxOverwrite = Array.FindIndex(rowList, i => i.SymbolId.IsExecuteRowOverwriteOrRowOverwriteRef());

            int orgRowOverwriteIndex = idxOverwrite;
            List<Data.PatternData.State.IRowData> lTmp = null;

            if (-1 == idxOverwrite)
            {
                // No Row overwrite present
                int idx = rIdx - 1;

                // The upward scan runs from the row above the cursor toward the block start. It
                // takes only inserts, needle-allocation rows, skips and offset inserts, and it
                // stops right after taking a needle-allocation row.
                if (!rowList[rIdx].SymbolId.IsSearchRowNeedleAllocation())
                {
                    // User cursor is not on Search Row Normal Needle Alloc, see if there is any Insert above
                    for (; idxExecute <= idx; idx--)
                    {
                        var rs = rowList[idx].SymbolId;
                        if (!rs.IsExecuteRowInsert() &&
                            !rs.IsSearchRowNeedleAllocation() &&
                            !rs.IsSkipRow() &&
                            !rs.IsInsertModeWithRowOffset())
                        {
                            // Stop if it is not an INSERT and not a Normal Search Needle Alloc Row and not an EXE Skip
                            break;
                        }

                        // The list is created as soon as a row qualifies, even if that row is not
                        // technical; an empty list prepends nothing.
                        lTmp ??= [];

                        currentRow = stateData.GetRowByIndex(rowList[idx].RowIndex);

                        if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                        {
                            lTmp.Add(currentRow);
                        }

                        if (rowList[idx].SymbolId.IsSearchRowNeedleAllocation())
                        {
                            // Stop if it is a Normal Search Needle Alloc Row
                            break;
                        }
                    }
                }

                if (lTmp != null)
                {
                    // Rows were collected bottom-up, so reversing restores tile order before
                    // prepending; e.g. collected [r8, r7] becomes [r7, r8] ahead of cursor row r9.
                    lTmp.Reverse();
                    rv.InsertRange(0, lTmp);
                }

                // Read the insert rows (bottom rows) below the execute row
                idx = rIdx + 1;

                // Downward reading takes only the contiguous inserts and offset inserts directly
                // below the cursor.
                for (; idx < rowList.Length; idx++)
                {
                    var rs = rowList[idx].SymbolId;
                    if (!rs.IsExecuteRowInsert() && !rs.IsInsertModeWithRowOffset())
                    {
                        break;
                    }

                    currentRow = stateData.GetRowByIndex(rowList[idx].RowIndex);

                    if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                    {
                        rv.Add(currentRow);
                    }
                }

                // The loop leaves idx on the first row that failed or on Length, so stepping back
                // gives the last included row. E.g. rIdx 4, inserts at 5 and 6, a plain row at 7
                // gives idx 6; with no inserts idx returns to rIdx.
                idx--;

                if (0 <= idx && idx < rowList.Length)
                {
                    lastRowIndex = rowList[idx].RowIndex;
                }

                return rv;
            }

            // Shared by both overwrite branches; after either one it stands one past the last row
            // read, and the step back at the end uses that.
            int idxTmp;

            // ** ROW OVERWRITE Mode - START **
            if (rIdx <= idxOverwrite)
            {
                // The row at idxOverwrite matched the combined test, so exactly one of these two
                // flags describes it.
                var isOverwrite = rowList[idxOverwrite].SymbolId.IsExecuteRowOverwrite();
                var isOverwriteRef = rowList[idxOverwrite].SymbolId.IsExecuteRowOverwriteRef();

                // When set, downward reading continues through the overwrite row and beyond
                // instead of stopping before it.
                var tempFlag = false;

                if (rIdx == idxOverwrite)
                {
                    if (isOverwrite)
                    {
                        tempFlag = true;
                    }

                    // When the cursor is on the overwrite row and the row above it, inside the
                    // block, is a needle-allocation row, that row is placed just before the last
                    // entry of rv, the cursor row.
                    if (0 <= rIdx - 1 && idxExecute <= rIdx - 1 && (isOverwrite || isOverwriteRef) &&
                        rowList[rIdx - 1].SymbolId.IsSearchRowNeedleAllocation())
                    {
                        // User cursor row is the EXECUTE REF NAA
                        currentRow = stateData.GetRowByIndex(rowList[rIdx - 1].RowIndex);

                        if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                        {
                            rv.Insert(rv.Count - 1, currentRow);
                        }
                    }
                }

                // Receives the index of the nearest needle-allocation row above a plain overwrite,
                // or stays -1.
                var idxOffsetInsertSearchRow = -1;

                if (isOverwrite)
                {
                    // The scan stops at a search, repeat or attribute row, and index 0 is never
                    // examined because of j > 0.
                    for (var j = idxOverwrite - 1;
                         j > 0 &&
                         rowList[j].SymbolId.IsSearchRow() == false &&
                         rowList[j].SymbolId.IsRepeatRow() == false &&
                         rowList[j].SymbolId.IsAttributeRow() == false;
                         j--)
                    {
                        // Read the insert rows (bottom rows) Above the execute row
                        if (rowList[j].SymbolId.IsSearchRowNeedleAllocation())
                        {
                            idxOffsetInsertSearchRow = j;
                            break;
                        }
                    }

                    // A needle-allocation row directly above the overwrite, with the cursor at or
                    // above it, lets reading run on through the overwrite.
                    if (-1 != idxOffsetInsertSearchRow && rIdx <= idxOffsetInsertSearchRow &&
                        idxOffsetInsertSearchRow == idxOverwrite - 1)
                    {
                        tempFlag = true;
                    }
                }

                // For a cursor above the overwrite, rows from the block start down to just before
                // the cursor are prepended in tile order. A found needle-allocation row at or
                // above the cursor is used as the start instead.
                if (!tempFlag && rIdx < idxOverwrite)
                {
                    var idx = idxExecute;

                    if (-1 != idxOffsetInsertSearchRow && idxOffsetInsertSearchRow <= rIdx)
                    {
                        idx = idxOffsetInsertSearchRow;
                    }

                    while (idx < rIdx && (rowList[idx].SymbolId.IsExecuteRowInsert() ||
                                          rowList[idx].SymbolId.IsSearchRowNeedleAllocation() ||
                                          rowList[idx].SymbolId.IsSkipRow() ||
                                          rowList[idx].SymbolId.IsInsertModeWithRowOffset()))
                    {
                        lTmp ??= [];

                        currentRow = stateData.GetRowByIndex(rowList[idx].RowIndex);

                        if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                        {
                            lTmp.Add(currentRow);
                        }

                        idx++;
                    }

                    if (lTmp != null)
                    {
                        rv.InsertRange(0, lTmp);
                    }
                }

                // Reading below the cursor starts at the next row in every overwrite case.
                idxTmp = rIdx + 1;

                // Read attached insert rows below the execute row (user may be standing at any insert)
                // Include the row overwrite if it is a row overwrite row ref
                if (isOverwriteRef)
                {
                    // For an overwrite ref, the first loop may run up to and include the ref row
                    // itself. The second loop continues past it with inserts, skips and offset
                    // inserts only.
                    for (; idxTmp <= idxOverwrite &&
                           (rowList[idxTmp].SymbolId.IsExecuteRowInsertOrRowOverwriteRef() ||
                            rowList[idxTmp].SymbolId.IsSearchRowNeedleAllocation() ||
                            rowList[idxTmp].SymbolId.IsSkipRow());
                         idxTmp++)
                    {
                        currentRow = stateData.GetRowByIndex(rowList[idxTmp].RowIndex);

                        if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                        {
                            rv.Add(currentRow);
                        }
                    }

                    for (; idxTmp < rowList.Length &&
                           (rowList[idxTmp].SymbolId.IsExecuteRowInsert() ||
                            rowList[idxTmp].SymbolId.IsSkipRow() ||
                            rowList[idxTmp].SymbolId.IsInsertModeWithRowOffset());
                         idxTmp++)
                    {
                        currentRow = stateData.GetRowByIndex(rowList[idxTmp].RowIndex);

                        if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                        {
                            rv.Add(currentRow);
                        }
                    }
                }

                // A plain overwrite row is read through only when tempFlag is set; otherwise
                // reading stops just before it.
                if (isOverwrite)
                {
                    if (tempFlag)
                    {
                        for (; idxTmp < rowList.Length; idxTmp++)
                        {
                            var rs = rowList[idxTmp].SymbolId;

                            // A row is taken if it is an insert, skip or offset insert, or if it
                            // is the overwrite row itself. Otherwise it must be a
                            // needle-allocation row with neighbours on both sides, neither of them
                            // an overwrite or overwrite ref.
                            if (!rs.IsExecuteRowInsert() &&
                                !rs.IsSkipRow() &&
                                !rs.IsInsertModeWithRowOffset() &&
                                (idxTmp != idxOverwrite || !rs.IsExecuteRowOverwrite()))
                            {
                                // Only go on over a Normal Search Needle Alloc Row that is not next to a row overwrite
                                if (idxTmp + 1 >= rowList.Length || 0 > idxTmp - 1 ||
                                    rowList[idxTmp + 1].SymbolId.IsExecuteRowOverwriteOrRowOverwriteRef() ||
                                    rowList[idxTmp - 1].SymbolId.IsExecuteRowOverwriteOrRowOverwriteRef() ||
                                    !rs.IsSearchRowNeedleAllocation())
                                {
                                    break;
                                }
                            }

                            currentRow = stateData.GetRowByIndex(rowList[idxTmp].RowIndex);
                            if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                            {
                                rv.Add(currentRow);
                            }
                        }
                    }
                    else
                    {
                        // Without the flag, attached inserts are read only up to, not including,
                        // the overwrite row.
                        for (; idxTmp < idxOverwrite &&
                               (rowList[idxTmp].SymbolId.IsExecuteRowInsert() ||
                                rowList[idxTmp].SymbolId.IsInsertModeWithRowOffset() ||
                                rowList[idxTmp].SymbolId.IsSkipRow());
                             idxTmp++)
                        {
                            currentRow = stateData.GetRowByIndex(rowList[idxTmp].RowIndex);
                            if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                            {
                                rv.Add(currentRow);
                            }
                        }
                    }
                }
            }
            else
            {
                // Row overwrite is present above the current row
                idxTmp = rIdx;
                // Becomes 1 when the overwrite row after a cursor needle-allocation row has been
                // added, so the insert scan below starts after that row.
                var rowOffset = 0;

                // Cursor on the needle-allocation row directly above an overwrite: the overwrite
                // row is appended after it. Because the upward start is then set below the cursor,
                // the prepend loop further down runs zero times.
                if (rowList[rIdx].SymbolId.IsSearchRowNeedleAllocation() && rIdx + 1 < rowList.Length &&
                    rowList[rIdx + 1].SymbolId.IsExecuteRowOverwriteOrRowOverwriteRef())
                {
                    // User cursor row is the NAA of a row overwrite
                    idxTmp = rIdx + 1;
                    currentRow = stateData.GetRowByIndex(rowList[idxTmp].RowIndex);
                    if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                    {
                        rv.Add(currentRow);
                        rowOffset++;
                    }

                    orgRowOverwriteIndex = idxTmp;
                }
                else if (rowList[rIdx].SymbolId.IsSearchRowNeedleAllocation() && 0 <= rIdx - 1 &&
                         rowList[rIdx - 1].SymbolId.IsExecuteRowOverwriteOrRowOverwriteRef())
                {
                    // A needle-allocation row directly below an overwrite forms its own group with
                    // nothing prepended.
                    orgRowOverwriteIndex = -1;
                }
                else
                {
                    // Look upwards for the row overwrite the current row belongs to
                    for (; idxExecute <= idxTmp; idxTmp--)
                    {
                        // Walking up from the cursor, a needle-allocation row cancels any upward
                        // collection. The first overwrite or overwrite ref found becomes the
                        // start, moved up one if a needle-allocation row sits directly above it.
                        // If neither is found, the value copied from idxOverwrite stays.
                        var rs = rowList[idxTmp].SymbolId;

                        if (rs.IsSearchRowNeedleAllocation())
                        {
                            orgRowOverwriteIndex = -1;
                            break;
                        }

                        if (rs.IsExecuteRowOverwrite())
                        {
                            orgRowOverwriteIndex = idxTmp;
                            if (idxExecute <= idxTmp - 1 && rowList[idxTmp - 1].SymbolId.IsSearchRowNeedleAllocation())
                            {
                                orgRowOverwriteIndex = idxTmp - 1;
                            }

                            break;
                        }

                        if (rs.IsExecuteRowOverwriteRef())
                        {
                            orgRowOverwriteIndex = idxTmp;
                            if (idxExecute <= idxTmp - 1 && rowList[idxTmp - 1].SymbolId.IsSearchRowNeedleAllocation())
                            {
                                orgRowOverwriteIndex = idxTmp - 1;
                            }

                            // Start at the execute row if only inserts lie above the row overwrite ref
                            var onlyInserts = true;
                            // If every row between the block start and the ref is an insert or
                            // offset insert, the whole run from the execute row is collected
                            // instead.
                            for (var k = orgRowOverwriteIndex - 1; idxExecute <= k; k--)
                            {
                                if (!rowList[k].SymbolId.IsExecuteRowInsert() &&
                                    !rowList[k].SymbolId.IsInsertModeWithRowOffset())
                                {
                                    onlyInserts = false;
                                    break;
                                }
                            }

                            if (onlyInserts)
                            {
                                orgRowOverwriteIndex = idxExecute;
                            }

                            break;
                        }
                    }
                }

                lTmp = null;

                if (-1 != orgRowOverwriteIndex)
                {
                    // Rows from the chosen start to just before the cursor are gathered in tile
                    // order while they are execute symbols, needle-allocation rows or skips, then
                    // prepended.
                    for (idxTmp = orgRowOverwriteIndex;
                         idxTmp < rIdx &&
                         (rowList[idxTmp].SymbolId.IsExecuteRowSymbol() ||
                          rowList[idxTmp].SymbolId.IsSearchRowNeedleAllocation() ||
                          rowList[idxTmp].SymbolId.IsSkipRow());
                         idxTmp++)
                    {
                        lTmp ??= [];

                        currentRow = stateData.GetRowByIndex(rowList[idxTmp].RowIndex);
                        if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                        {
                            lTmp.Add(currentRow);
                        }
                    }

                    if (lTmp != null)
                    {
                        rv.InsertRange(0, lTmp);
                    }
                }

                // Read the insert rows below the current row
                for (idxTmp = rIdx + 1 + rowOffset;
                     idxTmp < rowList.Length &&
                     (rowList[idxTmp].SymbolId.IsExecuteRowInsert() ||
                      rowList[idxTmp].SymbolId.IsSkipRow() ||
                      rowList[idxTmp].SymbolId.IsInsertModeWithRowOffset());
                     idxTmp++)
                {
                    currentRow = stateData.GetRowByIndex(rowList[idxTmp].RowIndex);
                    if (((int)RowDataType.TechnicRowType & (int)rowType) != 0 && currentRow.IsTechnicalRow)
                    {
                        rv.Add(currentRow);
                    }
                }
            }

            // In every overwrite case idxTmp ends at least one past the cursor, so after the step
            // back lastRowIndex is never above the cursor's position.
            idxTmp--;
            if (0 <= idxTmp && idxTmp < rowList.Length)
            {
                lastRowIndex = rowList[idxTmp].RowIndex;
            }

            return rv;
        }

        /// <summary>
        /// Technic row count including all technical logical rows 
        /// that starting at Attribut/Repeat, Search, Execute rows until next Attribut/Repeat, Search, Execute rows
        /// </summary>
        public int GetVisualRowCount(Data.PatternData.State.KeTile keTile, bool logicalFlag)
        {
            if (keTile == null)
            {
                return 0;
            }

            if (logicalFlag)
            {
                // A cached value is reused as it stands; this method only ever sets these caches,
                // never clears them.
                if (keTile.LogicalVisualRowCount.HasValue)
                {
                    return keTile.LogicalVisualRowCount.Value;
                }
            }
            else
            {
                if (keTile.VisualRowCount.HasValue)
                {
                    return keTile.VisualRowCount.Value;
                }
            }

            // Attribute, repeat and search rows each count as one visual row, capped at
            // ModuleAttributeId.MaxId.
            var retval = Math.Min(keTile.RowList.Count(i => i.SymbolId.IsAttributeRow() || i.SymbolId.IsRepeatRow() || i.SymbolId.IsSearchRow()), (int)ModuleAttributeId.MaxId);
            // The logical count leaves those function rows out and starts at 0; the plain count
            // starts after them.
            var isOffset = logicalFlag ? 0 : retval;

            // Execute symbols and needle-allocation rows are the only possible group starts.
            var rows = keTile.RowList.Where(i => i.SymbolId.IsExecuteRowSymbol() || i.SymbolId.IsSearchRowNeedleAllocation()).ToArray();

            if (rows.Any())
            {
                int lastIndex = -1;

                for (var i = 0; i < rows.Length; i++)
                {
                    // A row already covered by an earlier group's reported last row is skipped.
                    // E.g. execute rows 10, 11 and 12, where the call for 10 reports 12, add one
                    // to the count, not three.
                    if (rows[i].RowIndex <= lastIndex)
                    {
                        // Sequence is already read
                        continue;
                    }

                    // Returns all visual rows including the composite tile rows
                    var rl = GetVisRowRange(keTile.StateData, keTile, rows[i].RowIndex, RowDataType.TechnicRowType, out var lastRow);
                    // A group counts only if it holds at least one technical row, because only
                    // TechnicRowType is requested.
                    if ((rl as Data.PatternData.State.IRowData[] ?? rl.ToArray()).Any())
                    {
                        isOffset++;
                    }

                    if (lastRow > lastIndex)
                    {
                        lastIndex = lastRow;
                    }
                }
            }

            // The result goes into the cache that matches logicalFlag.
            if (logicalFlag)
            {
                keTile.LogicalVisualRowCount = isOffset;
                return keTile.LogicalVisualRowCount.Value;
            }
            else
            {
                keTile.VisualRowCount = isOffset;
                return keTile.VisualRowCount.Value;
            }
        }

        /// <summary>
        /// Gets current Ke tile row index visually based on rowIndex.
        /// </summary>
        /// <returns>Returns -1 if rowIndex is not found</returns>
        public int GetVisualRowInTile(Data.PatternData.State.IStateDataBase stateData,
            Data.PatternData.State.KeTile keTile, int rowIndex)
        {
            // Row indices outside 0 to NrOfRows minus 1 are rejected before the tile is searched.
            if (stateData == null || keTile == null || rowIndex < 0 || rowIndex >= stateData.NrOfRows)
            {
                return -1;
            }

            var rowList = keTile?.RowList?.ToArray();
            if (rowList == null)
            {
                return -1;
            }

            int index = Array.FindIndex(rowList, a => a.RowIndex == rowIndex);


            // Corresponding row index not found
            if (-1 == index)
            {
                return -1;
            }

            // Function rows map straight to their fixed ModuleAttributeId numbers.
            if (rowList[index].SymbolId.IsAttributeRow())
            {
                return (int)ModuleAttributeId.Attribut;
            }
            if (rowList[index].SymbolId.IsRepeatRow())
            {
                return (int)ModuleAttributeId.Repeat;
            }
            if (rowList[index].SymbolId.IsSearchRow())
            {
                return (int)ModuleAttributeId.Search;
            }

            // Look for the first search/execute row.
            var row2 = (int)ModuleAttributeId.MaxId;
            // Both the scan position and the visual number start at MaxId, skipping that many
            // leading list entries and numbering groups after the function rows.
            var cnt = (int)ModuleAttributeId.MaxId;

            for (; row2 < rowList.Length; row2++)
            {
                // Returns all visual rows including the composite tile rows
                var rl = GetVisRowRange(stateData, keTile, rowList[row2].RowIndex, RowDataType.TechnicRowType, out var lastRow);
                // The current group's visual number is returned once the group contains the
                // requested row.
                if ((rl as Data.PatternData.State.IRowData[] ?? rl?.ToArray())?.FirstOrDefault(k => k.RowIndex == rowIndex) != null)
                {
                    return cnt;
                }

                cnt++;

                // Advances to the entry whose RowIndex reaches the group's last row; the outer
                // increment then moves past it. E.g. last row 15 and entries 14, 15, 16 leave row2
                // on 15, so the next group starts at 16.
                for (; row2 < rowList.Length; row2++)
                {
                    if (rowList[row2].RowIndex >= lastRow)
                    {
                        break;
                    }
                }
            }

            // Reached when no group beyond the function rows contains the row.
            return -1;
        }

        /// <summary>
        /// Get Logical visual row index in tile without function rows (rows up to ModuleAttributeId.Search)
        /// </summary>
        public int GetLogicalVisualRowInTileWithoutFunctionRows(Data.PatternData.State.KeTile keTile, int vRow)
        {
            if (keTile == null)
            {
                return -1;
            }

            // Function rows are counted only among the first MaxId entries of the list; a null row
            // list counts as zero.
            var sCount = keTile.RowList?
                             .Take((int)ModuleAttributeId.MaxId)
                             .Count(i => i.SymbolId.IsAttributeRow() || i.SymbolId.IsRepeatRow() || i.SymbolId.IsSearchRow()) ??
                         0;

            // Subtracts the function rows; e.g. with 3 of them, vRow 5 gives 2 and vRow 1 gives -1
            // because it lies on a function row.
            return vRow >= sCount ? vRow - sCount : -1;
        }

        /// <summary>
        /// Calculate KE row informations from List Row sequence
        /// </summary>
        public IList<IRowInfoData> CalculateKeRowInfoDataI(IReadOnlyList<Data.PatternData.State.IRowData> rowDataList,
            Data.PatternData.State.IStateDataBase stateData)
        {
            var rv = new List<IRowInfoData>();

            // One RowInfoData per input row in input order; an empty input gives an empty list.
            foreach (var row in rowDataList)
            {
                var ri = new RowInfoData(row, stateData);
                rv.Add(ri);
            }

            return rv;
        }

        /// <summary>
        /// Evaluate Ke row information from row
        /// </summary>
        public IRowInfoData GetRowInfoDataI(Data.PatternData.State.IRowData iRowData,
            Data.PatternData.State.IStateDataBase stateData)
        {
            // Builds a new RowInfoData on each call; nothing is cached here.
            return new RowInfoData(iRowData, stateData);
        }

        /// <summary>
        /// Delegate to insert new rows for the Ke
        /// </summary>
        public Action<Data.PatternData.State.IRowData[]> InsertNewRowsDeligate { get; set; }
    }
}
