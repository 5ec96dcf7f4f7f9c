/*
 * Collects the technic rows that belong to one design row of a jacquard tile. It walks the tile
 * rows after the design row and stops at the next design row. It keeps only front or back colour
 * rows after the needle point, and checks each one's colour key against a basic reference row
 * found by a fixed symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State
{
    public static class KeTileExtensionJacquard
    {
        public static JacquardRowInfo[] GetTechnicRowsOfDesignRowFromKe(this KeTile keJacTile, IRowData designRow, IRegionizedModuleData regionizedKe)
        {
            IRegionizedModuleData regionizedModule = regionizedKe;
            var result = new List<JacquardRowInfo>();

            // A null design row, or one with no entry in this tile, yields an empty array rather
            // than null.
            if (designRow == null)
            {
                return new JacquardRowInfo[]{};
            }

            var keJacRow = keJacTile.RowList.FirstOrDefault(e => e.RowIndex == designRow.RowIndex);

            if (keJacRow == null)
            {
                return new JacquardRowInfo[] { };
            }

            if (false /* regionizedModule.ModuleSubType == ModuleSubTypes.JacquardKT: other version, no such member here */)
            {
                var index = 0;
                foreach (var row in regionizedKe.StateData.Rows
                    .Where(a => !a.IsDesignRow && a.IsKnitRow && a.VisualRowNumber == designRow.VisualRowNumber)
                    .OrderBy(a => a.RowNumber))
                {
                    result.Add(new JacquardRowInfo() { index = index++, row = row });
                }
                return result.ToArray();
            }

            // The basic row is the first tile row carrying this symbol, and First throws if the
            // tile has none. Its front colour keys are the reference for every search range.
            var basicRowIndex = keJacTile.RowList.First(e => e.SymbolId == SymbolId.NativeJacquardDoubleSearchFrontPointActive).RowIndex;

            var basicRowColorKeys = regionizedModule.StateData.GetRowByIndex(basicRowIndex).GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);

            // Each colour row is read only at the start needle of the first search range.
            // ElementAt(0) throws when the tile has no search ranges.
            var searchNeedle = keJacTile.SearchRowRanges.ElementAt(0).Span.Start;

            var currentRowIndex = 0;

            var rowList = keJacTile.RowList.ToList();
            // Finds the design row's position in the tile list so the walk below starts right
            // after it. It is found because keJacRow came from this same list.
            for (var i = 0; i < rowList.Count; i++)
            {
                if (keJacRow.RowIndex == rowList[i].RowIndex)
                {
                    currentRowIndex = i;
                    break;
                }
            }

            var index2 = 0;
            // Example: for tile rows at positions 3 (design), 4, 5 and 6 (design), only positions
            // 4 and 5 are examined.
            for (var i = currentRowIndex + 1; i < rowList.Count; i++)
            {
                var row = regionizedModule.StateData.GetRowByIndex(rowList[i].RowIndex);
                if (row.IsDesignRow)
                {
                    break;
                }
                if (rowList[i].SymbolId == SymbolId.ActiveJacquardFrontColorRowAfterNeedlePoint ||
                    rowList[i].SymbolId == SymbolId.ActiveJacquardBackColorRowAfterNeedlePoint)
                {
                    var action = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)[searchNeedle];
                    // A zero key means no colour at the search needle. Such rows are kept with
                    // index -1 and take no number from index2.
                    if (action.Key != 0)
                    {
                        for (var rangeIndex = 0; rangeIndex < keJacTile.SearchRowRanges.Count(); rangeIndex++)
                        {
                            var searchNeedleByIndex = keJacTile.SearchRowRanges.ElementAt(rangeIndex).Span.Start;
                            // The row counts only if some search range's start needle has the same
                            // key in the basic row. The first match ends the scan, and a row with
                            // no match is left out.
                            if(basicRowColorKeys[searchNeedleByIndex].Key == action.Key)
                            {
                                var data = new JacquardRowInfo();
                                data.index = index2++;
                                data.row = row;
                                result.Add(data);
                                break;
                            }
                        }
                    }
                    else
                    {
                        var data = new JacquardRowInfo();
                        data.index = -1;
                        data.row = row;
                        result.Add(data);
                    }
                }
            }

            return result.ToArray();
        }
    }
}
