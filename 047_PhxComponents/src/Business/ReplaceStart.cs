/*
 * Finds the row ranges of a start module that carry requested row-range marks, and resets start
 * settings to an empty state. GetRowRangeMarksOfStart picks a region and its row bounds, then
 * writes the requested keys onto a per-row key array. It merges runs of equal keys into
 * ControlDataRange entries and drops ranges whose first row holds another mark with the same main
 * number. The result is sorted before it is returned. SetStartDataToEmpty stands on its own and
 * only writes default values onto the start data it is given.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        private bool is1X1Start;
        private bool isKwStart;

        private int exceedsStitchesLeft;
        private int exceedsStitchesRight;
        private int exceedsNeedlesLeft;
        private int exceedsNeedlesRight;

        public IReadOnlyList<IEvidenceMessageData> EvidenceMessages => this.evidenceMessages;
        public int InsertedColumnsOfLeftSide { get; private set; }
        public int InsertedColumnsOfRightSide { get; private set; }
        
        public IEnumerable<ControlDataRange> GetRowRangeMarksOfStart(Key16[] rowRangeMarkKeys,
            IRegionizedModuleData startRegionizedModuleData, bool is1X1Technic)
        {
            IModuleStateData moduleStateData = startRegionizedModuleData.StateData;

            // The 1x1 technique looks for the 1x1 left region, and every other technique looks for
            // the standard left region.
            ModuleRegionKind regionKind = is1X1Technic ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft; // other version: StartFilRe : StartMiddle

            int firstRow;
            int lastRow;
            if (moduleStateData.Regions.Count > 0)
            {
                IModuleRegionData moduleRegionData = moduleStateData.Regions.FirstOrDefault(moduleRegionData => moduleRegionData.RegionKind == regionKind);

                if (moduleRegionData == null)
                {
                    // When no region of the wanted kind exists, the 1x1 case falls back to the
                    // second region and the standard case to the first; with too few regions an
                    // empty result is returned.
                    if (moduleStateData.Regions.Count < 2 && regionKind == ModuleRegionKind.Region1x1L1Left || moduleStateData.Regions.Count < 1 && regionKind == ModuleRegionKind.RegionStandardLeft)
                    {
                        return Array.Empty<ControlDataRange>();
                    }
                    moduleRegionData = moduleStateData.Regions.ElementAt(regionKind == ModuleRegionKind.Region1x1L1Left ? 1 : 0);

                }

                // A region without both boundary rows is treated as spanning every row of the
                // module.
                if (moduleRegionData.FirstRow != null && moduleRegionData.LastRow != null)
                {
                    firstRow = moduleRegionData.FirstRow.RowIndex;
                    lastRow = moduleRegionData.LastRow.RowIndex;
                }
                else
                {
                    firstRow = 0;
                    lastRow = (startRegionizedModuleData.StateData.NrOfRows - 1);
                }
            }
            else
            {
                firstRow = 0;
                lastRow = (startRegionizedModuleData.StateData.NrOfRows - 1);
            }
            ITableRefRowRangeMark modRowRangeMarkTableRef = startRegionizedModuleData.StateData.Module.TableRowRangeMark;
            List<ControlDataRange> returnList = new();
            // When no keys are requested or the module table holds no marks, the result is empty
            // if any row in the bounds has non-default marks; otherwise it is one range over all
            // module rows with key 0.
            if (rowRangeMarkKeys == default 
                || rowRangeMarkKeys.Length == 0  
                || modRowRangeMarkTableRef.Count == 0)
            {
                IEnumerable<IRowData> rowRangeList = moduleStateData.GetRowRange(firstRow, lastRow);
                if (rowRangeList.Any(rowData => !rowData.IsDefault(ControlDataKind.RowRangeMarks)))
                {
                    return Array.Empty<ControlDataRange>();
                }
                else
                {
                    return new[] { new ControlDataRange() { FromRow = 0, ToRow = moduleStateData.NrOfRows - 1, Key = new Key16(0) } };
                }
            }

            // Only ranges within firstRow..lastRow are fetched, but rowRangeKeys is indexed by
            // module row and sized NrOfRows, so rows outside the bounds stay 0.
            IReadOnlyList<ControlDataRange> rowRangeMarkList = moduleStateData.GetControlDataRanges(ControlDataKind.RowRangeMarks, firstRow, lastRow);


            #region  RowRangeMarks
            //ControlDataRanges für RowRangeMarks der Items holen
            int[] rowRangeKeys = new int[moduleStateData.NrOfRows];

            // Exactly three requested keys switches on the extra handling of ranges whose main
            // number is 4.
            bool override4070 = rowRangeMarkKeys.Length == 3;

            #region Überschreibt mit Constnummern überschriebene ControlDataSourceIndex
            foreach (ControlDataRange controlDataRange in rowRangeMarkList)
            {
                if (rowRangeMarkKeys.Contains(controlDataRange.Key))
                {
                    for (int i = controlDataRange.FromRow; i <= controlDataRange.ToRow; i++)
                    {
                        rowRangeKeys[i] = controlDataRange.Key.Key;
                    }
                }
                if (controlDataRange.Key.GetRowRangeMarkMainNumber() == 4 && override4070)
                {
                    for (int i = controlDataRange.FromRow; i <= controlDataRange.ToRow; i++)
                    {
                        rowRangeKeys[i] = controlDataRange.Key.Key;
                       
                    }
                }
                // A requested range with a different key that lies wholly inside the current range
                // overwrites its rows, so nested ranges win whatever the list order. For example,
                // outer rows 0..9 with key A and inner rows 3..4 with key B leave rows 3 and 4 as
                // B even if A is visited last.
                foreach (ControlDataRange controlDataRange2 in rowRangeMarkList)
                {
                    if (rowRangeMarkKeys.Contains(controlDataRange2.Key) && controlDataRange2.Key.Key != controlDataRange.Key.Key && controlDataRange2.FromRow >= controlDataRange.FromRow && controlDataRange2.ToRow <= controlDataRange.ToRow)
                    {
                        for (int i = controlDataRange2.FromRow; i <= controlDataRange2.ToRow; i++)
                        {
                            rowRangeKeys[i] = controlDataRange2.Key.Key;
                        }
                    }
                }
            }
            #endregion

            #region Setzt Keys für die erste Variante 4070 Start auf 0 (wenn noch andere Muster vorhanden sind)
            // Rows still holding a key with main number 4 are reset to 0, so they reach the result
            // only if a requested key equals 0.
            if (override4070)
            {
                for (int index = 0; index < moduleStateData.NrOfRows; index++)
                {
                    if (((Key16)rowRangeKeys[index]).GetRowRangeMarkMainNumber() == 4)
                    {
                        rowRangeKeys[index] = 0;
                    }
                }
            }

            #endregion

            //Zusammen fassende List aus den RowRangeMarks erzeutgen
            Key16 lastKey = Key16.Empty;
            int from = 0;
            
            bool isRangePlaced = false;
            // This loop skips the leading rows whose key equals Key16.Empty; if every row matches,
            // from stays 0 and no range is placed.
            for (int reg = 0; reg < moduleStateData.NrOfRows; reg++)
            {
                if (rowRangeKeys[reg] != lastKey.Key)
                {
                    from = reg;
                    break;
                }
            }

            // Trace for keys [A,A,B,B,B,C], none equal to the empty key: row 0 only records A; row
            // 2 emits 0..1 as A; row 5 emits 2..4 as B; the tail after the loop emits 5..5 as C.
            for (int reg = from; reg < moduleStateData.NrOfRows; reg++)
            {
                if (rowRangeKeys[reg] != lastKey.Key)
                {
                    // The first change only records the starting key, because no range lies before
                    // it.
                    if (!isRangePlaced)
                    {
                        isRangePlaced = true;
                        lastKey = new Key16 { Key = (ushort)rowRangeKeys[reg] };
                        continue;
                    }
                    ControlDataRange controlDataRange = new();
                    isRangePlaced = true;
                    controlDataRange.FromRow = from;
                    controlDataRange.ToRow = reg - 1;
                    // The emitted range takes the key of its own last row, not the key of the row
                    // that started the change.
                    lastKey = new Key16 { Key = (ushort)rowRangeKeys[reg - 1] };
                    controlDataRange.Key = lastKey;
                    // A range is added once for each requested key that equals its key, and ranges
                    // with unrequested keys are discarded.
                    foreach (Key16 rowRangeMarkKey in rowRangeMarkKeys)
                    {
                        if (rowRangeMarkKey.Key == controlDataRange.Key.Key)
                        {
                            returnList.Add(controlDataRange);
                        }
                    }
                    from = reg;
                    lastKey = new Key16 { Key = (ushort)rowRangeKeys[reg] };
                }
            }
            // The last open run is closed at the final module row, keyed by the value at its first
            // row.
            if (isRangePlaced)
            {
                var rr = new ControlDataRange() { FromRow = from, ToRow = moduleStateData.NrOfRows - 1, Key = new Key16 { Key = (ushort)rowRangeKeys[from] } };
                foreach (Key16 rowRangeMarkKey in rowRangeMarkKeys)
                {
                    if (rowRangeMarkKey.Key == rr.Key.Key)
                    {
                        returnList.Add(rr);
                    }
                }
            }
            // For each requested key found in the module table, a range is removed when the marks
            // on its first row include another key with the same main number but not the requested
            // key itself.
            foreach (Key16 markNumberKeys in rowRangeMarkKeys)
            {
                if (modRowRangeMarkTableRef.ContainsKey(markNumberKeys))
                {
                    modRowRangeMarkTableRef[markNumberKeys].Key.GetRowRangeMarkMainAndSubNumber(out ushort mainNumber, out ushort subNumber);
                    for (int reg = 0; reg < returnList.Count; reg++)
                    {
                        List<Key16> rowRangeMarkList2 = moduleStateData.GetRowByIndex(returnList[reg].FromRow).GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys.ToList();
                        bool containsMainNumber = false;
                        foreach (Key16 rowRangeMarks in rowRangeMarkList2)
                        {
                            modRowRangeMarkTableRef[rowRangeMarks].Key.GetRowRangeMarkMainAndSubNumber(out ushort mainKey2, out subNumber);
                            if (mainNumber == mainKey2)
                            {
                                containsMainNumber = true;
                                break;
                            }
                        }
                        if (containsMainNumber && !rowRangeMarkList2.Contains(markNumberKeys))
                        {
                            returnList.Remove(returnList[reg]);
                            // Stepping back one index keeps the next range from being skipped
                            // after the removal shifts the list.
                            reg--;
                        }
                    }
                }
            }
            // The order of the result comes from ListComparer, not from the row order in which the
            // ranges were built.
            returnList.Sort(new ListComparer());
            #endregion



            return returnList;
        }

        /// <summary>
        /// Clears the start element key and the row-range mark keys, sets all four doubling widths
        /// to 0, and turns off both normal and inverse doubling.
        /// </summary>
        public void SetStartDataToEmpty(IStartData start)
        {
            start.StartElementKeyOrId = KeKey16.Empty;
            start.StartRowRangeMarkKeys = null;
            start.DoublingWidthRight = 0;
            start.DoublingWidthLeft = 0;
            start.InverseDoublingWidthRight = 0;
            start.InverseDoublingWidthLeft = 0;
            start.UseDoubling = false;
            start.UseInverseDoubling = false;
        }
    }
}
