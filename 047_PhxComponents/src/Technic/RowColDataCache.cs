/*
 * Copies the needle data of a knitting state into per-row, per-needle arrays and answers row and
 * needle searches over that copy. Init builds tables that link row index, row Uid, row object and
 * visual row, plus MA and CA keys per visual row. Needle arrays are filled only for row indices in
 * the half-open band [yLowerRange, yUpperRange). Every search turns a Uid into a row index through
 * aUidKnitRowIndexLut, walks indices up or down, and reports failure as null or uint.MaxValue. The
 * copy changes only through InsertColumn and the Update methods; ClearColorPositionsWithoutNaOrKe
 * edits and removes state rows without rebuilding the tables.
 */
using System.Diagnostics;
namespace Phx.Components.Technic
{
    using Extensions;
    using Data;
    using Data.PatternData;
    using Data.PatternData.KnittingElements;
    using Data.PatternData.State;
    using Infrastructure;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Creates A Cache for both Rows and Columns
    /// Row-Data are role projected in a Knittographical Row index Look-Up Table (LUT) in the aKnitRowIndexUidLut[] / aUidKnitRowIndexLut[]
    /// The maximum number of nKnitRowUidLutSize is equal to the number of rows in the actual knitting project or pattern
    /// The Lookup Tables require the same number of array entries corresponding with the maximum number of rows and can be addressed both ways
    /// (1) The index into aKnitRowIndexUidLut[] corresponds to the actual row and contains the  row Uid
    /// (2) The actual row Uid corresponds to the index into aUidKnitRowIndexLut[], and contains the corresponding index where the row can be found in the
    /// LUT namely aKnitRowIndexUidLut[].
    /// </summary>
    public class RowColDataCache : IRowColDataCache
    {
        #region fields, enum, ctor, nested classes
        /// <summary>
        /// Sentinel layer. As a search argument it means that any layer is accepted. It is also the
        /// value stored in aRowLayers for rows that carry no KwLayer control data.
        /// </summary>
        private const KwLayer NoLayer = (KwLayer)0xFE;
        /// <summary>
        /// Bit masks that the IsShapeBorderFlag helpers apply to FormFlags. DockMask covers exactly
        /// the ShapeBorderLeft and ShapeBorderRight bits (2 | 4 = 6). GetNextStepDirection combines
        /// ShapeBorderLeft, ShapeBorderRight and GoreInside into its outside-form filter.
        /// </summary>
        private const int ShapeMask = 384;
        private const int DockMask = 6;
        private const int GoreInside = 32;
        private const int ShapeBorderLeft = 2;
        private const int ShapeBorderRight = 4;

        /// <summary>
        /// The state whose rows, columns and counts feed the copy. Init and the Update methods read
        /// it; ClearColorPositionsWithoutNaOrKe writes to it directly.
        /// </summary>
        private readonly IStateDataBase srcState;
        /// <summary>
        /// Copied from the state once, in the constructor. When set, GetSearchRowBorder applies its
        /// layer filter, and the presetting transfer search does not clamp its result to the
        /// neighbouring visual row.
        /// </summary>
        private bool isKwMode = false;

        /// <summary>
        /// Width of every inner needle array. CreateArrays allocates with it, and InsertColumn
        /// raises it before reallocating.
        /// </summary>
        private int nNeedleCount;
        /// <summary>
        /// Row count of the state at Init. It is the outer length of every jagged array and of the
        /// row index tables, even when only part of the rows is cached.
        /// </summary>
        private int ySizeOrg;      // max y
        /// <summary>
        /// Lower row index (inclusive) and upper row index (exclusive) of the cached band. Only
        /// rows in this band get inner needle arrays, so every loop that reads aColorFront,
        /// aNaFront and the like must stay inside it or it dereferences a null row.
        /// </summary>
        private int yUpperRange;
        /// <summary>
        /// Init clamps this to 0 and swaps it with yUpperRange when the given bounds arrive
        /// reversed.
        /// </summary>
        private int yLowerRange;
        /// <summary>
        /// Visual row number of the last row plus one. It sizes aMaRowLut and aCaRowLut and bounds
        /// the visual row arguments of the getters.
        /// </summary>
        private int ySizeVisualRows;
        /// <summary>
        /// Highest row Uid seen in Init plus one, which is the length of aUidKnitRowIndexLut. Every
        /// Uid lookup is compared against it so that a large Uid never indexes past the table.
        /// </summary>
        private uint nUidKnitRowLutSize; //=N, where N is a counter with the actual number of rows N-1 equals the maximum row index number
        /// <summary>
        /// Equal to the state's row count at Init; it sizes the three tables keyed by row index.
        /// </summary>
        private uint nKnitRowUidLutSize; //=N, where N is a counter with the actual number of rows N-1 equals the maximum row index number
        /// <summary>
        /// Maps a Uid to its row index. uint.MaxValue marks a Uid that no row carried at Init. Uids
        /// need not be contiguous, so the table can have gaps.
        /// </summary>
        private uint[] aUidKnitRowIndexLut; // necessary for every Uid row there is an entry in the LUT also for non-knitting rows
        /// <summary>
        /// Maps a row index to its row Uid, the inverse of aUidKnitRowIndexLut.
        /// </summary>
        private uint[] aKnitRowIndexUidLut;
        /// <summary>
        /// Maps a row index to the row object captured at Init. Searches return entries from here
        /// instead of asking the state again.
        /// </summary>
        private IRowData[] aKnitRowIndexIUidLut;
        /// <summary>
        /// Maps a row index to its visual row number. GetTechnicRowsInState and GetSearchRowBorder
        /// run Array.BinarySearch over it, so those lookups rely on visual row numbers never
        /// decreasing along the row index.
        /// </summary>
        private uint[] aKnitRowIndexVRowLut;
        /// <summary>
        /// MA and CA keys per visual row, Key16.Empty where no row supplied one. When several rows
        /// share a visual row, the last one read in Init wins. Nothing refreshes these tables after
        /// Init.
        /// </summary>
        private Key16[] aMaRowLut;
        private Key16[] aCaRowLut;
        /// <summary>
        /// Layer per row index, taken from the row's KwLayer control data, or NoLayer when that
        /// data is absent. Only UpdateNeedleDataAndRowLayer refreshes it.
        /// </summary>
        private KwLayer[] aRowLayers;

        /// <summary>
        /// Copies of the row's needle data made by ReadNeedleDatas, per row index and per needle:
        /// front and rear colors, form module keys for two layers, form flags, KE keys, front and
        /// rear needle actions, expand flags and needle layers. Rows outside the cached band hold
        /// null.
        /// </summary>
        private Key16[][] aColorFront;
        private Key16[][] aColorRear;
        private KeKey16[][] aShape;
        private KeKey16[][] aShapeL1;
        private FormFlags[][] aShapeFlag;
        private KeKey16[][] aKeKeys;
        private NeedleActionId[][] aNaFront;
        private NeedleActionId[][] aNaRear;
        private ExpandFlags[][] aEpFlags;
        private KwLayer[][] aLayers;
        /// <summary>
        /// Column layer per needle: L1 for columns whose ColumnKwLayer control data says L1, the
        /// zero value otherwise. CreateArrays rebuilds it.
        /// </summary>
        private KwLayer[] aKwCoLayers;

        /// <summary>
        /// Restrict Range to actual visual Row 
        /// </summary>
        /// <remarks>
        /// The restriction will avoid too far reaching calculations caused by expansion
        /// </remarks>
        public ushort RestrictToActualVisualRow => (ushort)ExpandFlags.LimitToActualVisualRow;
        /// <summary>
        /// Maps a CA key to the visual row count of that color arrangement's own state. Init fills
        /// it once; keys of 0 are skipped, and the first arrangement with a given key wins.
        /// </summary>
        private Dictionary<ushort, uint> dictCa = new Dictionary<ushort, uint>();
        /// <summary>
        /// Resolved through the dependency injection factory when the object is created. Used to
        /// list the rows that share a visual row.
        /// </summary>
        private IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();

        /// <summary>
        /// Remembers, per CA key, the run last computed by GetLastValidVisualRowWithCaNr. It is
        /// never cleared. An entry is reused only when the queried visual row lies inside its
        /// range; otherwise it is overwritten.
        /// </summary>
        private Dictionary<ushort, StructRowWithCaNr> dictRowWithCaNr =
            new Dictionary<ushort, StructRowWithCaNr>();

        /// <summary>
        /// First and last visual row (both inclusive) of a run of visual rows sharing one CA key.
        /// It also holds the visual row count from dictCa, or 10 when that key is unknown.
        /// </summary>
        public struct StructRowWithCaNr
        {
            public uint startRange;
            public uint endRange;
            public uint countVisualRows;
        }

        /// <summary>
        /// Creates the projected Needle-Data for a specific range of rows
        /// </summary>
        public RowColDataCache(IStateDataBase srcState, int fromRowIndex, int toRowIndex)
        {
            this.srcState = srcState;
            // Read once here; later changes to the kind of state are not seen.
            isKwMode = this.srcState.IsStateKw;
            // Init receives toRowIndex + 1 because it treats its upper bound as exclusive. For
            // rows 5 to 9 the cached band becomes [5, 10).
            Init(fromRowIndex, toRowIndex + 1);
        }

        #endregion

        /// <summary>
        /// Calls GetNextRowUidSameLayerInternal and turns its Uid result back into a row object
        /// through aUidKnitRowIndexLut and aKnitRowIndexIUidLut. It returns null for a null input,
        /// a failed search, or a Uid without a row index.
        /// </summary>
        public IRowData GetNextRowUidSameLayer(IRowData iRowData, int nx, int nWidth, KwLayer layer, bool bUp,
            bool isLeftToRight, bool bStartFromRowUid = false, bool bSearchColor = true,
            bool isVisualRowBased = false)
        {
            if (iRowData == null)
            {
                return null;
            }

            var uiRow = GetNextRowUidSameLayerInternal(iRowData.RowId, nx, nWidth, layer, bUp, isLeftToRight,
                bStartFromRowUid, bSearchColor, isVisualRowBased);
            if (uint.MaxValue == uiRow)
            {
                return null;
            }

            // Validating the Uid keeps the two table lookups below from indexing with an unmapped
            // Uid.
            if (IsRowUidValid(uiRow))
            {
                var uiRow1 = aUidKnitRowIndexLut[uiRow];
                return aKnitRowIndexIUidLut[uiRow1];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the Uid lies inside aUidKnitRowIndexLut and maps to a row index. The size
        /// test comes first so that the table read never goes out of bounds. The uint.MaxValue test
        /// also rejects the not-found value that the searches return.
        /// </summary>
        public bool IsRowUidValid(uint rowUid)
        {
            return
                nUidKnitRowLutSize > rowUid &&
                uint.MaxValue != rowUid &&
                uint.MaxValue != aUidKnitRowIndexLut[rowUid];
        }

        /// <summary>
        /// Uses the cached aRowLayers when the tables cover the row's Uid and index. Otherwise it
        /// reads the KwLayer control data from the row itself, falling back to NoLayer. The cached
        /// value reflects Init or the last UpdateNeedleDataAndRowLayer, not later edits to the row.
        /// </summary>
        public KwLayer GetRowLayer(IRowData rowData)
        {
            if (nUidKnitRowLutSize <= rowData.RowId || uint.MaxValue == rowData.RowId ||
                ySizeOrg <= rowData.RowIndex)
            {
                return rowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer 
                    ?? NoLayer;
            }

            return aRowLayers[rowData.RowIndex];
        }

        /// <summary>
        /// Widens every per-needle array by nCount needles, keeping old values and leaving the new
        /// needles at their default values. Example with 10 needles, nx 3 and nCount 2: with
        /// bBefore, needles 0-2 stay and 3-9 move to 5-11; without it, 0-3 stay and 4-9 move to
        /// 6-11. The state and the row tables are not touched. Returns false for a non-positive
        /// count or an nx at or beyond the current width.
        /// </summary>
        public bool InsertColumn(int nx, int nCount, bool bBefore)
        {
            if (nCount <= 0)
            {
                return false;
            }

            if (nx >= nNeedleCount)
            {
                return false;
            }

            // The old width and the old arrays are kept in locals because CreateArrays replaces
            // the fields and sizes them with the raised nNeedleCount.
            var nNeedleCountTmp = nNeedleCount;

            var aColorFrontTmp = aColorFront;
            var aColorRearTmp = aColorRear;
            var aShapeTmp = aShape;
            var aShapeL1Tmp = aShapeL1;
            var aShapeFlagTmp = aShapeFlag;
            var aKeKeysTmp = aKeKeys;
            var aNaFrontTmp = aNaFront;
            var aNaRearTmp = aNaRear;
            var aEpFlagsTmp = aEpFlags;
            var aLayersTmp = aLayers;

            aColorFront = null;
            aColorRear = null;
            aShape = null;
            aShapeL1 = null;
            aShapeFlag = null;
            aKeKeys = null;
            aNaFront = null;
            aNaRear = null;
            aEpFlags = null;
            aLayers = null;

            // This must come before CreateArrays, which reads nNeedleCount as the inner array
            // length. CreateArrays also rebuilds aKwCoLayers from the state's columns at the new
            // width.
            nNeedleCount += nCount;

            CreateArrays();

            // Only the cached band is copied; rows outside it have no inner arrays in either the
            // old or the new set.
            for (var ny = yLowerRange; ny < yUpperRange; ny++)
            {
                // Old needle indices run up to the old width. Each one lands at nex or at nex +
                // nCount in the new arrays.
                for (var nex = 0; nex < nNeedleCountTmp; nex++)
                {
                    // A needle before the insertion point stays where it is; any other needle
                    // lands nCount needles to the right.
                    if (bBefore)
                    {
                        if (nex < nx)
                        {
                            aColorFront[ny][nex] = aColorFrontTmp[ny][nex];
                            aColorRear[ny][nex] = aColorRearTmp[ny][nex];
                            aShape[ny][nex] = aShapeTmp[ny][nex];
                            aShapeL1[ny][nex] = aShapeL1Tmp[ny][nex];
                            aShapeFlag[ny][nex] = aShapeFlagTmp[ny][nex];
                            aKeKeys[ny][nex] = aKeKeysTmp[ny][nex];
                            aNaFront[ny][nex] = aNaFrontTmp[ny][nex];
                            aNaRear[ny][nex] = aNaRearTmp[ny][nex];
                            aEpFlags[ny][nex] = aEpFlagsTmp[ny][nex];
                            aLayers[ny][nex] = aLayersTmp[ny][nex];
                        }
                        else
                        {
                            aColorFront[ny][nex + nCount] = aColorFrontTmp[ny][nex];
                            aColorRear[ny][nex + nCount] = aColorRearTmp[ny][nex];
                            aShape[ny][nex + nCount] = aShapeTmp[ny][nex];
                            aShapeL1[ny][nex + nCount] = aShapeL1Tmp[ny][nex];
                            aShapeFlag[ny][nex + nCount] = aShapeFlagTmp[ny][nex];
                            aKeKeys[ny][nex + nCount] = aKeKeysTmp[ny][nex];
                            aNaFront[ny][nex + nCount] = aNaFrontTmp[ny][nex];
                            aNaRear[ny][nex + nCount] = aNaRearTmp[ny][nex];
                            aEpFlags[ny][nex + nCount] = aEpFlagsTmp[ny][nex];
                            aLayers[ny][nex + nCount] = aLayersTmp[ny][nex];
                        }
                    }
                    else
                    {
                        // The test is inclusive here, so needle nx itself stays in place and the
                        // inserted needles follow it.
                        if (nex <= nx)
                        {
                            aColorFront[ny][nex] = aColorFrontTmp[ny][nex];
                            aColorRear[ny][nex] = aColorRearTmp[ny][nex];
                            aShape[ny][nex] = aShapeTmp[ny][nex];
                            aShapeL1[ny][nex] = aShapeL1Tmp[ny][nex];
                            aShapeFlag[ny][nex] = aShapeFlagTmp[ny][nex];
                            aKeKeys[ny][nex] = aKeKeysTmp[ny][nex];
                            aNaFront[ny][nex] = aNaFrontTmp[ny][nex];
                            aNaRear[ny][nex] = aNaRearTmp[ny][nex];
                            aEpFlags[ny][nex] = aEpFlagsTmp[ny][nex];
                            aLayers[ny][nex] = aLayersTmp[ny][nex];
                        }
                        else
                        {
                            aColorFront[ny][nex + nCount] = aColorFrontTmp[ny][nex];
                            aColorRear[ny][nex + nCount] = aColorRearTmp[ny][nex];
                            aShape[ny][nex + nCount] = aShapeTmp[ny][nex];
                            aShapeL1[ny][nex + nCount] = aShapeL1Tmp[ny][nex];
                            aShapeFlag[ny][nex + nCount] = aShapeFlagTmp[ny][nex];
                            aKeKeys[ny][nex + nCount] = aKeKeysTmp[ny][nex];
                            aNaFront[ny][nex + nCount] = aNaFrontTmp[ny][nex];
                            aNaRear[ny][nex + nCount] = aNaRearTmp[ny][nex];
                            aEpFlags[ny][nex + nCount] = aEpFlagsTmp[ny][nex];
                            aLayers[ny][nex + nCount] = aLayersTmp[ny][nex];
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the next row of the visual row of rowUid which is contained in the LUT
        /// </summary>
        /// <param name="rowUid"></param>
        /// <param name="bUp"></param>
        /// <returns></returns>
        public IRowData GetNextValidRowUidInLut(uint rowUid, bool bUp)
        {
            // Looks only inside the visual row that contains rowUid, as listed by the row service.
            // Going up, it returns the first row from rowUid onward (rowUid included) that has a
            // row index. Going down, it returns rowUid if it has one, else the nearest earlier row
            // that does. For a listing A, B, C, D with C unmapped, up yields D if mapped and down
            // tries B, then A. Null when rowUid is uint.MaxValue, is not listed, or no candidate
            // is mapped.
            if (uint.MaxValue == rowUid)
            {
                return null;
            }

            // Rows are listed as design rows only when the state is a design state; every other
            // state lists technic rows.
            var rowDataType = RowDataType.TechnicRowType;
            if (true /* other version: StateKind.Factory != srcState.StateKind */)
            {
                if (StateKind.Design == srcState.StateKind ||
                    false /* other version: StateKind.DevelopProject == srcState.StateKind */ &&
                    srcState.Rows.All(i => i.IsDesignRow))
                {
                    rowDataType = RowDataType.DesignRowType;
                }
            }

            // move up to visual Row
            var visRows = ik.GetVisRowRange(srcState, rowUid, rowDataType, out _).ToList();


            // by definition of input, the row must be a valid knit row
            if (visRows.FirstOrDefault(i => i.RowId == rowUid) == null)
            {
                return null;
            }

            // search for knit row
            if (bUp)
            {
                // SkipWhile keeps rowUid itself, so a mapped rowUid is its own answer. The Where
                // clause keeps the table reads in bounds.
                foreach (var it in visRows.SkipWhile(i => i.RowId != rowUid).Where(r => (long)nUidKnitRowLutSize >
                             r.RowId))
                {
                    if (uint.MaxValue != aUidKnitRowIndexLut[it.RowId])
                    {
                        return it;
                    }
                }
            }
            else
            {
                // Takes the rows before rowUid in visual row order before rowUid itself is
                // checked. They are reversed later so the nearest one is tried first.
                var uiReverseRows = visRows
                    .TakeWhile(i => i.RowId != rowUid)
                    .ToList();
                // A mapped rowUid wins in the downward direction too, before any earlier row is
                // considered.
                if (rowUid < nUidKnitRowLutSize)
                {
                    var uiGivenIndex = aUidKnitRowIndexLut[rowUid];

                    if (uint.MaxValue != uiGivenIndex)
                    {
                        return aKnitRowIndexIUidLut[uiGivenIndex];
                    }
                }

                uiReverseRows.Reverse();

                foreach (var it in uiReverseRows
                             .Where(r => (long)nUidKnitRowLutSize > r.RowId))
                {
                    if (uint.MaxValue != aUidKnitRowIndexLut[it.RowId])
                    {
                        return it;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the IRowData references of the valid RowUid
        /// </summary>
        /// <param name="visualRow"></param>
        /// <returns></returns>
        public IRowData GetFirstValidRowUidInLut(uint visualRow)
        {
            // Lists the rows of the visual row through GetTechnicRowsInState and returns the first
            // one with a row index. Returns null for a visual row at or beyond ySizeVisualRows or
            // one with no listed rows. A listing with no mapped row also gives null and writes a
            // trace error.
            IRowData iRowData = null;
            if (ySizeVisualRows <= visualRow)
            {
                return null;
            }

            var visRows = GetTechnicRowsInState(visualRow);
            if (visRows == null)
            {
                return null;
            }

            foreach (var row in visRows.Where(r => nUidKnitRowLutSize > r.RowId))
            {
                if (uint.MaxValue != aUidKnitRowIndexLut[row.RowId])
                {
                    iRowData = row;
                    break;
                }
            }

            if (iRowData == null)
            {
                Trace.TraceError("\n M3_RowColDataCache VisualRow invalid: {0}\n", visualRow);
            }

            return iRowData;
        }

        /// <summary>
        /// Gets the IRowData references of the valid RowUid
        /// </summary>
        /// <param name="visualRow"></param>
        /// <returns></returns>
        public IRowData GetLastValidRowUidInLut(uint visualRow)
        {
            // Mirror of GetFirstValidRowUidInLut that returns the last mapped row of the visual
            // row. The listing is reversed in place, so the list object that GetTechnicRowsInState
            // returned is left reversed.
            IRowData iRowData = null;
            if (ySizeVisualRows < visualRow)
            {
                return null;
            }

            var visRows = GetTechnicRowsInState(visualRow);
            if (visRows == null)
            {
                return null;
            }

            visRows.Reverse();
            foreach (var row in visRows.Where(r => nUidKnitRowLutSize > r.RowId))
            {
                if (uint.MaxValue != aUidKnitRowIndexLut[row.RowId])
                {
                    iRowData = row;
                    break;
                }
            }

            if (iRowData == null)
            {
                Trace.TraceError("\n M3_RowColDataCache VisualRow invalid: {0}\n", visualRow);
            }

            return iRowData;
        }

        /// <summary>
        /// Finds the run of consecutive visual rows carrying keyCA that contains visualRow, and
        /// returns the run's last row when isUp is set, its first row otherwise. A visualRow with
        /// another CA key is returned unchanged; out-of-range input gives uint.MaxValue. Results
        /// are remembered per key in dictRowWithCaNr. Example with keys x, K, K, K, y on visual
        /// rows 0 to 4 and visualRow 2: the run is rows 1 to 3, so up yields 3 and down yields 1.
        /// </summary>
        public uint GetLastValidVisualRowWithCaNr(uint visualRow, Key16 keyCA, bool isUp)
        {
            if (uint.MaxValue == visualRow || visualRow >= ySizeVisualRows)
            {
                return uint.MaxValue;
            }

            var ca = GetCAFromRow(visualRow);
            if (keyCA.Key != ca.Key)
            {
                return visualRow;
            }

            // A remembered entry counts only when visualRow falls inside its range. Two separate
            // runs with the same key keep replacing each other.
            if (dictRowWithCaNr.ContainsKey(keyCA.Key))
            {
                var dictEntry = dictRowWithCaNr[keyCA.Key];
                if (dictEntry.startRange <= visualRow
                    && visualRow <= dictEntry.endRange)
                {
                    if (!isUp)
                    {
                        return dictEntry.startRange;
                    }

                    return dictEntry.endRange;
                }
            }

            var tmpVRow = visualRow;
            var rowWithCaNr = new StructRowWithCaNr();

            // find upper value
            for (; tmpVRow < ySizeVisualRows; tmpVRow++)
            {
                ca = GetCAFromRow(tmpVRow);
                if (keyCA.Key != ca.Key)
                {
                    break;
                }
            }

            // The loop leaves tmpVRow one past the run, either on the first row with another key
            // or at ySizeVisualRows, hence the pre-decrement. In the example it stops at 4 and
            // stores 3.
            rowWithCaNr.endRange = --tmpVRow;

            // find the member with the same CA
            tmpVRow = visualRow;
            // This loop never tests row 0 itself; it stops either on a row with another key or on
            // reaching 0.
            for (; tmpVRow > 0; tmpVRow--)
            {
                var caTmp = GetCAFromRow(tmpVRow);
                if (keyCA.Key != caTmp.Key)
                {
                    break;
                }
            }

            // Row 0 is checked separately. If it still carries the key, the run starts at 0.
            // Otherwise tmpVRow sits on the first mismatching row and the run starts one above it;
            // row 0 with key x gives a start of 1.
            if (0 == tmpVRow && keyCA.Key == GetCAFromRow(tmpVRow).Key)
            {
                rowWithCaNr.startRange = 0;
            }
            else
            {
                // last one found is one too much
                rowWithCaNr.startRange = ++tmpVRow;
            }

            rowWithCaNr.countVisualRows = dictCa.TryGetValue(keyCA.Key, out var nrCa)
                ? nrCa
                : 10;
            dictRowWithCaNr[keyCA.Key] = rowWithCaNr;

            return isUp ? rowWithCaNr.endRange : rowWithCaNr.startRange;
        }

        /// <summary>
        /// Chains Uid to row index to visual row number through the two tables. Returns
        /// uint.MaxValue when the Uid lies outside the table or has no row index. The bound check
        /// uses the table length, which equals nUidKnitRowLutSize.
        /// </summary>
        public uint GetVisualRowOfUidRow(uint rowUid)
        {
            if (aUidKnitRowIndexLut.Length <= rowUid)
            {
                return uint.MaxValue;
            }

            var index = aUidKnitRowIndexLut[rowUid];
            if (uint.MaxValue != index && index < aKnitRowIndexVRowLut.Length)
            {
                return aKnitRowIndexVRowLut[index];
            }

            return uint.MaxValue;
        }

        /// <summary>
        /// Inside
        /// </summary>
        /// <param name="rowUid"></param>
        /// <param name="nx"></param>
        /// <param name="hasIgnoreShapeFlags"></param>
        /// <returns></returns>
        public bool IsPositionInsideForm(uint rowUid, int nx, bool hasIgnoreShapeFlags = true)
        {
            // A needle counts as inside when its cached front needle action is not OutsideForm.
            // With hasIgnoreShapeFlags false it must also carry none of the ShapeBorderLeft,
            // ShapeBorderRight and GoreInside bits, the same test GetLastInsideFormPositionInDir
            // uses. Unmapped Uids and needles outside [0, nNeedleCount) give false.
            if (!IsRowUidValid(rowUid))
            {
                return false;
            }

            if (nx < 0 || nx >= nNeedleCount)
            {
                return false;
            }

            // Only the front needle action is consulted; rear actions never affect this test.
            var uiRow = aUidKnitRowIndexLut[rowUid];
            if (hasIgnoreShapeFlags)
            {
                return NeedleActionId.OutsideForm != aNaFront[uiRow][nx];
            }
            else
            {
                return NeedleActionId.OutsideForm != aNaFront[uiRow][nx] &&
                       !IsShapeBorderFlagOut(aShapeFlag[uiRow][nx]);
            }
        }

        /// <summary>
        /// Checks whether nCountKnittingRows colored needles can be stacked from rowUid while the
        /// form edge on the given side stays put. A start needle outside the form is first moved
        /// onto the form, searching first on the side opposite to side. On the next colored row it
        /// finds the edge: the last inside needle toward side and the outside needle beyond it.
        /// That same edge must still hold on the row where IsCountRowsInside reaches the count. A
        /// non-positive count returns true; a side that is neither left nor right returns true once
        /// a colored row exists.
        /// </summary>
        public bool CheckInsertIsPossible(uint rowUid, int nx, int nCountKnittingRows, AttribSide side, bool bUp)
        {
            var bStartFromRowUid = true;
            int nx1, nex, nex1;
            var nWidth = 1;

            // conversion into nix and nex coords
            nx1 = nx;

            if (nCountKnittingRows <= 0)
            {
                return true;
            }

            if (!IsPositionInsideForm(rowUid, nx1))
            {
                if (AttribSide.LeftSide == side)
                {
                    // Starting outside the form, the rightward walk returns the first inside
                    // needle to the right, so nex > nx1 holds whenever one exists. A result of -1
                    // means there is none, and the left side is tried.
                    nex = GetLastInsideFormPositionInDir(rowUid, nx1, false);
                    if (-1 != nex)
                    {
                        if (nex > nx1)
                        {
                            nx1 = nex;
                        }
                    }
                    else //no Side left - search other side
                    {
                        nex = GetLastInsideFormPositionInDir(rowUid, nx1, true);
                        if (-1 != nex)
                        {
                            nx1 = nex;
                        }
                    }
                }
                else
                {
                    // Mirror case: the leftward walk returns the first inside needle to the left
                    // of nx1, falling back to the right side when there is none.
                    nex = GetLastInsideFormPositionInDir(rowUid, nx1, true);
                    if (-1 != nex)
                    {
                        if (nex < nx1)
                        {
                            nx1 = nex;
                        }
                    }
                    else //no Side left - search other side
                    {
                        nex = GetLastInsideFormPositionInDir(rowUid, nx1, false);
                        if (-1 != nex)
                        {
                            nx1 = nex;
                        }
                    }
                }
            }

            // The start row itself is tested (bStartFromRowUid), one needle wide and with no layer
            // filter. The first row with a colored needle at nx1 becomes the reference row.
            var uiRowFound = GetNextRowUidSameLayerInternal(rowUid, nx1, nWidth, NoLayer, bUp, true,
                bStartFromRowUid);
            if (uint.MaxValue == uiRowFound)
            {
                return false;
            }

            // Row index of the reference row; IsCountRowsInside searches again starting from it.
            var uiRow = aUidKnitRowIndexLut[uiRowFound];

            if (AttribSide.LeftSide == side)
            {
                // Walks left from nx1 to the first OutsideForm needle. nex1 becomes that needle
                // (or -1 at the array edge) and nex the last inside needle. With the form spanning
                // needles 4 to 9 and nx1 at 6, the walk stops at 3, giving nex1 3 and nex 4.
                nex = nx1;
                for (; nex >= 0; nex--)
                {
                    if (NeedleActionId.OutsideForm == aNaFront[uiRow][nex])
                    {
                        break;
                    }
                }

                nex1 = nex;
                nex++;
            }
            else if (AttribSide.RightSide == side)
            {
                // Right-hand mirror: with the form spanning 4 to 9 and nx1 at 6, nex1 becomes 10
                // (or nNeedleCount at the array edge) and nex becomes 9.
                nex = nx1;
                for (; nex < nNeedleCount; nex++)
                {
                    if (NeedleActionId.OutsideForm == aNaFront[uiRow][nex])
                    {
                        break;
                    }
                }

                nex1 = nex;
                nex--;
            }
            else
            {
                return true;
            }

            // Counting starts at the reference row; rowUidLast receives the row where the count
            // was reached.
            if (!IsCountRowsInside(uiRowFound, nx1, nCountKnittingRows, nWidth, null, bUp, out var rowUidLast, bStartFromRowUid))
            {
                return false;
            }

            uiRow = aUidKnitRowIndexLut[rowUidLast];

            // The edge must not have moved on that last row: the old edge needle must still be
            // inside, and the needle beyond it still outside. A value of -1 or nNeedleCount, which
            // appears when the walk ran to the array edge, skips its check.
            if (nex >= 0 &&
                nex < nNeedleCount &&
                NeedleActionId.OutsideForm == aNaFront[uiRow][nex])
            {
                return false;
            }

            if (nex1 >= 0 &&
                nex1 < nNeedleCount &&
                NeedleActionId.OutsideForm != aNaFront[uiRow][nex1])
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// To check if there are n rows 
        /// </summary>
        /// <param name="rowUid"></param>
        /// <param name="nx"></param>
        /// <param name="nCount">Count of rows to search for</param>
        /// <param name="nWidth"></param>
        /// <param name="listLayer"></param>
        /// <param name="bUp"></param>
        /// <param name="rowUidLast">The last row which fullfill the inside condition</param>
        /// <param name="bStartFromRowUid"></param>
        /// <returns></returns>
        public bool IsCountRowsInside(uint rowUid, int nx, int nCount, int nWidth, List<Key16> listLayer, bool bUp,
            out uint rowUidLast, bool bStartFromRowUid = true)
        {
            // Finds the first colored row from rowUid in the bUp direction (rowUid included when
            // bStartFromRowUid is set), then walks row by row over needles [nx, nx + nWidth). It
            // fails as soon as any window needle is OutsideForm on a walked row, or when the band
            // ends. cnt rises once per colored needle, not once per row, and is tested after each
            // needle. Example with nWidth 2 and nCount 3: a row with both needles colored followed
            // by a row with one colored needle succeeds on that second row. rowUidLast stays
            // uint.MaxValue on failure.
            rowUidLast = uint.MaxValue;
            int nex;
            uint uiCurRow1;

            var layer = NoLayer;

            var uiRowFound = GetNextRowUidSameLayerInternal(rowUid, nx, nWidth, layer, bUp, true, bStartFromRowUid);
            if (uint.MaxValue == uiRowFound)
            {
                return false;
            }

            var uiRow = aUidKnitRowIndexLut[uiRowFound];
            var cnt = 0;
            // The found row index must lie below the cached upper bound before any array is read.
            if (yUpperRange <= uiRow)
            {
                return false;
            }

            if (bUp)
            {
                for (; uiRow < yUpperRange; uiRow++)
                {
                    uiCurRow1 = aKnitRowIndexUidLut[uiRow];

                    nex = nx;
                    for (; nex < nx + nWidth && nex < nNeedleCount; nex++)
                    {
                        // An outside needle anywhere in the window fails the whole check, even
                        // after some needles were already counted.
                        if (NeedleActionId.OutsideForm == aNaFront[uiRow][nex])
                        {
                            return false;
                        }
                    }

                    nex = nx;
                    for (; nex < nx + nWidth && nex < nNeedleCount; nex++)
                    {
                        if (0 != aColorFront[uiRow][nex].Key || 0 != aColorRear[uiRow][nex].Key)
                        {
                            if (NeedleActionId.OutsideForm != aNaFront[uiRow][nex]
                                && true /* other version: 0 == (aEpFlags[uiRow][nex] & ExpandFlags.Wait) */ &&
                                NoLayer == layer)
                            {
                                cnt++;
                            }
                        }

                        if (cnt >= nCount)
                        {
                            rowUidLast = uiCurRow1;
                            return true;
                        }
                    }
                }
            }
            else
            {
                // uiRow is unsigned, so decrementing past 0 wraps to uint.MaxValue. The second
                // condition ends the loop there when yLowerRange is 0.
                for (; uiRow >= yLowerRange && uiRow < uint.MaxValue; uiRow--)
                {
                    uiCurRow1 = aKnitRowIndexUidLut[uiRow];

                    nex = nx;
                    for (; nex < nx + nWidth && nex < nNeedleCount; nex++)
                    {
                        if (NeedleActionId.OutsideForm == aNaFront[uiRow][nex])
                        {
                            return false;
                        }
                    }

                    nex = nx;
                    for (; nex < nx + nWidth && nex < nNeedleCount; nex++)
                    {
                        if (0 != aColorFront[uiRow][nex].Key || 0 != aColorRear[uiRow][nex].Key)
                        {
                            if (NeedleActionId.OutsideForm != aNaFront[uiRow][nex]
                                && true /* other version: 0 == (aEpFlags[uiRow][nex] & ExpandFlags.Wait) */ &&
                                NoLayer == layer)
                            {
                                cnt++;
                            }
                        }

                        if (cnt >= nCount)
                        {
                            rowUidLast = uiCurRow1;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Search the last position inside the form
        /// </summary>
        /// <param name="rowUid"></param>
        /// <param name="nx"></param>
        /// <param name="isRightToLeft"></param>
        public int GetLastInsideFormPositionInDir(uint rowUid, int nx, bool isRightToLeft)
        {
            // A needle counts as inside when its front needle action is not OutsideForm and no
            // border-out flag is set. From an inside start, it walks in the chosen direction and
            // returns the last inside needle before the first outside one, or the array edge. From
            // an outside start, it returns the first inside needle it meets, or -1. isRightToLeft
            // walks toward lower needles. With inside needles 4 to 9 of 12: nx 6 gives 9 rightward
            // and 4 leftward; nx 1 gives 4 rightward and -1 leftward. An unmapped row or
            // out-of-range nx also gives -1.
            if (!IsRowUidValid(rowUid))
            {
                return -1;
            }

            var uiRow = aUidKnitRowIndexLut[rowUid];
            if (nx < 0 || nx >= nNeedleCount)
            {
                return -1;
            }

            var nex = nx;
            var isStartInside = NeedleActionId.OutsideForm != aNaFront[uiRow][nex] &&
                                !IsShapeBorderFlagOut(aShapeFlag[uiRow][nex]);

            if (!isRightToLeft)
            {
                if (isStartInside)
                {
                    // walk to the border of the form
                    for (; nex < nNeedleCount; nex++)
                    {
                        if (NeedleActionId.OutsideForm == aNaFront[uiRow][nex] || IsShapeBorderFlagOut(aShapeFlag[uiRow][nex]))
                        {
                            return nex - 1;
                        }
                    }

                    return nNeedleCount - 1;
                }

                // walk into the form
                for (; nex < nNeedleCount; nex++)
                {
                    if (NeedleActionId.OutsideForm != aNaFront[uiRow][nex] && !IsShapeBorderFlagOut(aShapeFlag[uiRow][nex]))
                    {
                        return nex;
                    }
                }

                return -1;
            }

            if (isStartInside)
            {
                // walk to the border of the form
                for (; nex >= 0; nex--)
                {
                    if (NeedleActionId.OutsideForm == aNaFront[uiRow][nex] || IsShapeBorderFlagOut(aShapeFlag[uiRow][nex]))
                    {
                        return nex + 1;
                    }
                }

                return 0;
            }

            // walk into the form
            for (; nex >= 0; nex--)
            {
                if (NeedleActionId.OutsideForm != aNaFront[uiRow][nex] && !IsShapeBorderFlagOut(aShapeFlag[uiRow][nex]))
                {
                    return nex;
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the row nearest to where the isInside condition flips, on rowUid's side. First
        /// GetNextRowUidFromPos is asked, with the condition inverted, for the first row from
        /// rowUid where the opposite holds. If there is none, the last mapped row of rowUid's
        /// visual row is used. The loop then walks from that row back toward rowUid and returns the
        /// first row where isInside holds over the span. Null when rowUid is unmapped, no walked
        /// row qualifies, or the bound row lies at or above yUpperRange.
        /// </summary>
        public IRowData GetLastRowUidFromPos(uint rowUid, int nx, bool bUp, bool isInside, bool isLeftToRight,
            int length, FormFlags sFlags = FormFlags.None, 
            ExpandFlags presettingFlags = ExpandFlags.None, KwLayer layer = NoLayer)
        {
            bool hasOutsideFormFound = !isInside;
            IRowData rowData = GetNextRowUidFromPos(rowUid, nx, bUp, hasOutsideFormFound, isLeftToRight, length,
                out _, sFlags, presettingFlags, layer);
            if (rowData == null)
            {
                // Fallback bound: the last mapped row of rowUid's visual row.
                var rowVisual = GetVisualRowOfUidRow(rowUid);
                rowData = GetLastValidRowUidInLut(rowVisual);
            }

            // The span direction follows isLeftToRight: [nx, nx + |length|) or (nx - |length|,
            // nx], clipped to the needle range. The sign of length is ignored.
            var lengthAbs = Math.Abs(length);
            var hasShapeFlags = false;
            var hasGore = false;
            var hasOutside = false;

            // With no flag bits requested, a needle is inside exactly when its action is not
            // OutsideForm. Requested bits add per-needle flag tests to both the inside and the
            // outside condition.
            if ((int)sFlags != 0)
            {
                hasGore = IsShapeBorderFlagKnitThrough(sFlags);
                hasOutside = IsShapeBorderFlagOut(sFlags);
                hasShapeFlags = hasGore || hasOutside;
            }

            if (IsRowUidValid(rowUid))
            {
                var uidRow = aUidKnitRowIndexLut[rowUid];
                var uiUidLast = uidRow;

                // uiUidLast starts at the row returned by the first search. Without a usable row
                // it stays at rowUid's own index, so only that row is tested.
                if (rowData != null && IsRowUidValid(rowData.RowId))
                {
                    uiUidLast = aUidKnitRowIndexLut[rowData.RowId];
                    if (yUpperRange <= uiUidLast)
                    {
                        return null;
                    }
                }

                if (bUp)
                {
                    // For bUp the walk descends from the found row to rowUid. When rowUid sits at
                    // index 0, the unsigned decrement wraps and the uiUidLast < yUpperRange test
                    // ends the loop.
                    for (; uidRow <= uiUidLast && uiUidLast < yUpperRange; uiUidLast--)
                    {
                        var it = aKnitRowIndexIUidLut[uiUidLast];
                        var nex = nx;
                        if (isLeftToRight)
                        {
                            var inanInsertCounter = 0;
                            for (; nex < nx + lengthAbs && nex < nNeedleCount; nex++)
                            {
                                if (isInside)
                                {
                                    // Inside test: the action is not OutsideForm and, if flag bits
                                    // were requested, the needle either has no border-out bit
                                    // (with hasOutside) or has a knit-through bit (with hasGore).
                                    // A layer filter is checked against the needle's own layer.
                                    if (NeedleActionId.OutsideForm != aNaFront[uiUidLast][nex]
                                        && (!hasShapeFlags ||
                                            (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidLast][nex])) ||
                                            (hasGore && IsShapeBorderFlagKnitThrough(
                                                aShapeFlag[uiUidLast][nex]))))
                                    {
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aLayers[uiUidLast][nex])
                                        {
                                            return it;
                                        }
                                    }
                                }
                                else
                                {
                                    // inanInsertCounter counts span needles without knit-through
                                    // bits. With hasGore, the row counts as outside once the
                                    // counter equals |length|, meaning every span needle lacked
                                    // those bits. With length 3 and three unflagged needles, the
                                    // third needle triggers the match.
                                    if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidLast][nex]))
                                    {
                                        inanInsertCounter++;
                                    }
                                    if (NeedleActionId.OutsideForm == aNaFront[uiUidLast][nex]
                                        || (hasShapeFlags
                                            && ((hasGore && inanInsertCounter == lengthAbs)
                                                || (hasOutside && IsShapeBorderFlagOut(
                                                    aShapeFlag[uiUidLast][nex])))))
                                    {
                                        // In the outside test, a layer filter is checked against
                                        // the row layer in aRowLayers, not against the needle
                                        // layer.
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aRowLayers[uiUidLast])
                                        {
                                            return it;
                                        }
                                    }
                                }

                            } // for
                        }
                        else
                        {
                            var inanInsertCounter = 0;
                            for (; nex >= 0 && nex > (nx - lengthAbs); nex--)
                            {
                                if (isInside)
                                {
                                    if (NeedleActionId.OutsideForm != aNaFront[uiUidLast][nex]
                                        && (!hasShapeFlags ||
                                            (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidLast][nex])) ||
                                            (hasGore && IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidLast][nex]))))
                                    {
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aLayers[uiUidLast][nex])
                                        {
                                            return it;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidLast][nex]))
                                    {
                                        inanInsertCounter++;
                                    }

                                    if (NeedleActionId.OutsideForm == aNaFront[uiUidLast][nex]
                                        || (hasShapeFlags
                                            && ((hasGore && inanInsertCounter == lengthAbs)
                                                || (hasOutside && IsShapeBorderFlagOut(
                                                    aShapeFlag[uiUidLast][nex])))))
                                    {
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aRowLayers[uiUidLast])
                                        {
                                            return it;
                                        }
                                    }
                                }
                            } // for
                        }
                    }
                }
                else
                {
                    // For !bUp the walk ascends from the found row to rowUid, staying below
                    // yUpperRange.
                    for (; uiUidLast <= uidRow && uiUidLast < yUpperRange; uiUidLast++)
                    {
                        var it = aKnitRowIndexIUidLut[uiUidLast];

                        var nex = nx;
                        if (isLeftToRight)
                        {
                            var inanInsertCounter = 0;
                            for (; nex < nx + lengthAbs && nex < nNeedleCount; nex++)
                            {
                                if (isInside)
                                {
                                    if (NeedleActionId.OutsideForm != aNaFront[uiUidLast][nex]
                                        && (!hasShapeFlags ||
                                            (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidLast][nex])) ||
                                            (hasGore && IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidLast][nex]))))
                                    {
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aLayers[uiUidLast][nex])
                                        {
                                            return it;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidLast][nex]))
                                    {
                                        inanInsertCounter++;
                                    }
                                    if (NeedleActionId.OutsideForm == aNaFront[uiUidLast][nex]
                                        || (hasShapeFlags
                                            && ((hasGore && inanInsertCounter == lengthAbs)
                                                || (hasOutside && IsShapeBorderFlagOut(
                                                    aShapeFlag[uiUidLast][nex])))))
                                    {
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aRowLayers[uiUidLast])
                                        {
                                            return it;
                                        }
                                    }
                                }
                            } // for
                        }
                        else
                        {
                            var inanInsertCounter = 0;
                            for (; nex >= 0 && nex > (nx - lengthAbs); nex--)
                            {
                                if (isInside)
                                {
                                    if (NeedleActionId.OutsideForm != aNaFront[uiUidLast][nex]
                                        && (!hasShapeFlags ||
                                            (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidLast][nex])) ||
                                            (hasGore && IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidLast][nex]))))
                                    {
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aLayers[uiUidLast][nex])
                                        {
                                            return it;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidLast][nex]))
                                    {
                                        inanInsertCounter++;
                                    }
                                    if (NeedleActionId.OutsideForm == aNaFront[uiUidLast][nex]
                                        || (hasShapeFlags
                                            && ((hasGore && inanInsertCounter == lengthAbs)
                                                || (hasOutside && IsShapeBorderFlagOut(
                                                    aShapeFlag[uiUidLast][nex])))))
                                    {
                                        if (NoLayer == layer)
                                        {
                                            return it;
                                        }
                                        else if (layer == aRowLayers[uiUidLast])
                                        {
                                            return it;
                                        }
                                    }
                                }
                            } // for
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks row indices from a start row toward uiEndRow and returns the first row whose
        /// needle span meets the condition: inside the form when isInside, outside it otherwise.
        /// The start is the mapped row that GetNextValidRowUidInLut finds in rowUid's visual row,
        /// rowUid included. The span, flag and layer tests are the same as in GetLastRowUidFromPos.
        /// hasOutsideFormFound tells whether the matching needle had an OutsideForm action rather
        /// than only a flag. It is set before the layer test, so a rejected needle can leave it
        /// true while the method returns null.
        /// </summary>
        public IRowData GetNextRowUidFromPos(uint rowUid, int nx, bool bUp, bool isInside, bool isLeftToRight,
            int length, out bool hasOutsideFormFound, 
            FormFlags sFlags = FormFlags.None, 
            ExpandFlags presettingFlags = ExpandFlags.None, KwLayer layer = NoLayer)
        {
            ExpandFlags flags;
            // When rowUid is mapped, GetNextValidRowUidInLut returns rowUid itself, so the walk
            // begins on rowUid's own row.
            var rowData = GetNextValidRowUidInLut(rowUid, bUp);
            var lengthAbs = Math.Abs(length);
            hasOutsideFormFound = false;
            if (null == rowData || nx < 0 || nx >= nNeedleCount)
            {
                return null;
            }

            // The default end is the cached band: yUpperRange (exclusive) going up, yLowerRange
            // (inclusive) going down.
            uint uiEndRow = (uint)(bUp
                ? yUpperRange
                : yLowerRange);

            // When LimitToActualVisualRow is requested, GetSearchRowBorder narrows the end to
            // rowUid's visual row. Going up, the bound is one past the last row index of that
            // visual row, so the walk stays inside it. Going down, the bound is one below the
            // first row index, or 0.
            if (((/* other version: ExpandFlags.PresetLayerFront | ExpandFlags.PresetLayerRear | */
                  ExpandFlags.LimitToActualVisualRow) & presettingFlags) != 0)
            {
                flags = presettingFlags;
                // The last visual row number of the state; it is the upper limit for the border
                // search.
                var maxVisualRow = (uint)srcState.NrOfVisualRows - 1;
                uiEndRow = GetSearchRowBorder(rowUid, flags, bUp, maxVisualRow, layer);
            }

            var hasShapeFlags = false;
            var hasGore = false;
            var hasOutside = false;
            if ((int)sFlags != 0)
            {
                hasGore = IsShapeBorderFlagKnitThrough(sFlags);
                hasOutside = IsShapeBorderFlagOut(sFlags);
                hasShapeFlags = hasGore || hasOutside;
            }


            // The start row's index must lie below yUpperRange; otherwise the search ends with
            // null before any array is read.
            var uiUidRegex = aUidKnitRowIndexLut[rowData.RowId];
            if (yUpperRange <= uiUidRegex)
            {
                return null;
            }

            if (bUp)
            {
                // Upward walk from the start row, which is itself tested, up to uiEndRow
                // (exclusive). The inner break guards the band when uiEndRow came from
                // GetSearchRowBorder.
                for (; uiUidRegex < uiEndRow; uiUidRegex++)
                {
                    if (yUpperRange <= uiUidRegex)
                    {
                        break;
                    }

                    var it = aKnitRowIndexIUidLut[uiUidRegex];
                    var nex = nx;
                    if (isLeftToRight)
                    {
                        var inanInsertCounter = 0;
                        for (; nex < nx + lengthAbs && nex < nNeedleCount; nex++)
                        {
                            if (isInside)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[uiUidRegex][nex]
                                    && (!hasShapeFlags ||
                                        (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidRegex][nex])) ||
                                        (hasGore && IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))))
                                {
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aLayers[uiUidRegex][nex])
                                    {
                                        return it;
                                    }
                                }
                            }
                            else
                            {
                                if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))
                                {
                                    inanInsertCounter++;
                                }
                                if (NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex]
                                    || (hasShapeFlags
                                        && ((hasGore && inanInsertCounter == lengthAbs)
                                            || (hasOutside && IsShapeBorderFlagOut(
                                                aShapeFlag[uiUidRegex][nex])))))
                                {
                                    hasOutsideFormFound = NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex];
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aRowLayers[uiUidRegex])
                                    {
                                        return it;
                                    }
                                }
                            }

                        } // for
                    }
                    else
                    {
                        var inanInsertCounter = 0;
                        for (; nex >= 0 && nex > (nx - lengthAbs); nex--)
                        {
                            if (isInside)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[uiUidRegex][nex]
                                    && (!hasShapeFlags ||
                                        (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidRegex][nex])) ||
                                        (hasGore && IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))))
                                {
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aLayers[uiUidRegex][nex])
                                    {
                                        return it;
                                    }
                                }
                            }
                            else
                            {
                                if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))
                                {
                                    inanInsertCounter++;
                                }

                                if (NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex]
                                    || (hasShapeFlags
                                        && ((hasGore && inanInsertCounter == lengthAbs)
                                            || (hasOutside && IsShapeBorderFlagOut(
                                                aShapeFlag[uiUidRegex][nex])))))
                                {
                                    hasOutsideFormFound = NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex];
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aRowLayers[uiUidRegex])
                                    {
                                        return it;
                                    }
                                }
                            }
                        } // for
                    }
                }
            }
            else
            {
                // Downward walk to uiEndRow, inclusive. The index is unsigned, so stepping below 0
                // wraps to uint.MaxValue, and the yUpperRange test then stops the walk.
                for (; uiUidRegex >= uiEndRow; uiUidRegex--)
                {
                    if (uiUidRegex >= yUpperRange)
                    {
                        break;
                    }

                    var it = aKnitRowIndexIUidLut[uiUidRegex];

                    var nex = nx;
                    if (isLeftToRight)
                    {
                        var inanInsertCounter = 0;
                        for (; nex < nx + lengthAbs && nex < nNeedleCount; nex++)
                        {
                            if (isInside)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[uiUidRegex][nex]
                                    && (!hasShapeFlags ||
                                        (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidRegex][nex])) ||
                                        (hasGore && IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))))
                                {
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aLayers[uiUidRegex][nex])
                                    {
                                        return it;
                                    }
                                }
                            }
                            else
                            {
                                if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))
                                {
                                    inanInsertCounter++;
                                }

                                if (NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex]
                                    || (hasShapeFlags
                                        && ((hasGore && inanInsertCounter == lengthAbs)
                                            || (hasOutside && IsShapeBorderFlagOut(
                                                aShapeFlag[uiUidRegex][nex])))))
                                {
                                    hasOutsideFormFound = NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex];
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aRowLayers[uiUidRegex])
                                    {
                                        return it;
                                    }
                                }
                            }
                        } // for
                    }
                    else
                    {
                        var inanInsertCounter = 0;
                        for (; nex >= 0 && nex > (nx - lengthAbs); nex--)
                        {
                            if (isInside)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[uiUidRegex][nex]
                                    && (!hasShapeFlags ||
                                        (hasOutside && !IsShapeBorderFlagOut(aShapeFlag[uiUidRegex][nex])) ||
                                        (hasGore && IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))))
                                {
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aLayers[uiUidRegex][nex])
                                    {
                                        return it;
                                    }
                                }
                            }
                            else
                            {
                                if (!IsShapeBorderFlagKnitThrough(aShapeFlag[uiUidRegex][nex]))
                                {
                                    inanInsertCounter++;
                                }
                                if (NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex]
                                    || (hasShapeFlags
                                        && ((hasGore && inanInsertCounter == lengthAbs)
                                            || (hasOutside && IsShapeBorderFlagOut(
                                                aShapeFlag[uiUidRegex][nex])))))
                                {
                                    hasOutsideFormFound = NeedleActionId.OutsideForm == aNaFront[uiUidRegex][nex];
                                    if (NoLayer == layer)
                                    {
                                        return it;
                                    }
                                    else if (layer == aRowLayers[uiUidRegex])
                                    {
                                        return it;
                                    }
                                }
                            }
                        } // for
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Works out on which side the outside region next to needle nx grows, going up. The walk
        /// starts on the first row from rowUid upward where nx is outside the form or carries a bit
        /// tested by IsShapeBorderFlagOut. On each row of the chosen layer it counts outside
        /// needles running right (postCount) and left (preCount) from nx; the first row sets the
        /// baseline. If only the left run grows, isLeftToRight becomes false; if only the right run
        /// grows, it stays true, and the method returns true. Returns false if nx is inside on a
        /// walked row or no row decides.
        /// </summary>
        public bool GetNextStepDirection(uint rowUid, int nx, out bool isLeftToRight, KwLayer layer)
        {
            isLeftToRight = true;
            // None of these bits is a ShapeMask bit, so GetNextRowUidFromPos applies only its
            // border-out test with them.
            FormFlags sFlags = (FormFlags)(ShapeBorderLeft | ShapeBorderRight | GoreInside);
            if (nx < 0 || nx >= nNeedleCount)
            {
                return false;
            }

            var rowData = GetNextRowUidFromPos(rowUid, nx, true, false, true, 1, out _, sFlags, ExpandFlags.None, layer);
            if (null == rowData)
            {
                return false;
            }

            var uiUidRow = (uint)yUpperRange;
            // Row index of the found row; it must lie inside the band before the walk starts.
            var activeRowIndex = aUidKnitRowIndexLut[rowData.RowId];
            if (yUpperRange <= activeRowIndex)
            {
                return false;
            }

            var preCountOrg = -1;
            var postCountOrg = -1;

            while (activeRowIndex < uiUidRow && activeRowIndex < yUpperRange)
            {
                // Rows whose needle nx belongs to another layer are passed over without counting.
                if (NoLayer != layer && layer != aLayers[activeRowIndex][nx])
                {
                    activeRowIndex++;
                    continue;
                }

                var preCount = 0;
                var postCount = 0;
                var nexLocal = nx;
                // An inside needle at nx on any walked row ends the search with false.
                if (NeedleActionId.OutsideForm != aNaFront[activeRowIndex][nexLocal] &&
                    !IsShapeBorderFlagOut(aShapeFlag[activeRowIndex][nexLocal]))
                {
                    return false;
                }

                nexLocal++;
                for (; nexLocal < nNeedleCount; nexLocal++)
                {
                    if (NeedleActionId.OutsideForm != aNaFront[activeRowIndex][nexLocal] &&
                        !IsShapeBorderFlagOut(aShapeFlag[activeRowIndex][nexLocal]))
                    {
                        break;
                    }

                    postCount++;
                }

                nexLocal = nx;
                nexLocal--;
                for (; nexLocal >= 0; nexLocal--)
                {
                    if (NeedleActionId.OutsideForm != aNaFront[activeRowIndex][nexLocal] &&
                        !IsShapeBorderFlagOut(aShapeFlag[activeRowIndex][nexLocal]))
                    {
                        break;
                    }

                    preCount++;
                }

                if (-1 == preCountOrg)
                {
                    preCountOrg = preCount;
                }

                if (-1 == postCountOrg)
                {
                    postCountOrg = postCount;
                }

                // Example: baseline preCount 2 and postCount 5. A later row with 3 and 5 means
                // only the left run grew, so the direction is right-to-left. Rows where both runs
                // changed, or neither did, are skipped.
                if (0 < preCount - preCountOrg && 0 == postCount - postCountOrg)
                {
                    isLeftToRight = false;
                    return true;
                }

                if (0 == preCount - preCountOrg && 0 < postCount - postCountOrg)
                {
                    isLeftToRight = true;
                    return true;
                }

                activeRowIndex++;
            }

            return false;
        }

        /// <summary>
        /// Searches up or down from the start row for the row a presetting transfer applies to,
        /// scanning the needle span from searchSetting.Column on each row. A row whose needle
        /// carries expand flags sharing a bit with searchSetting.Presetting is added to
        /// PresetUidRows with those flags, and the method returns true. Otherwise the first colored
        /// row that passes the layer test may be added with ExpandFlags.None, yet the method
        /// returns false. Callers must therefore read PresetUidRows as well as the result. Entries
        /// already in the list also make it return true.
        /// </summary>
        public bool SearchPresettingTransfer(ISearchSettings searchSetting)
        {
            bool hasNA, downMoveToNextCaRow, firstMatch;
            int counter, x1;
            var k16Empty = Key16.Empty.Key;

            if (null == searchSetting ||
                null == searchSetting.RowData)
            {
                return false;
            }

            ExpandFlags expandFlags = ExpandFlags.None;
            // When no presetting is requested, the search becomes plain color detection: the span
            // may run leftward, and the first colored needle ends the search.
            bool allPresettingFlagsFalse =
                searchSetting.Presetting /* other version: & ~(ExpandFlags.PresetLayerFront | ExpandFlags.PresetLayerRear) */ ==
                ExpandFlags.None;
            int column = searchSetting.Column;
            int intCntPresettingWidth = Math.Abs(searchSetting.SpanLength);
            int segmentWidth = 1;
            int xEnd = Math.Min(column + intCntPresettingWidth, srcState.NrOfNeedles);
            int xStart = column;
            // A column outside [0, NrOfNeedles) ends the search before any table is read.
            if (column < 0 || column >= srcState.NrOfNeedles)
            {
                return false;
            }

            if (allPresettingFlagsFalse)
            {
                // The span is [column, column + |SpanLength|), clipped to the needle count.
                // Without presetting flags, a negative SpanLength mirrors it: column 10 and span
                // -3 give xStart 8 and xEnd 11, and x1 steps 10, 9, 8 with segmentWidth -1.
                if (searchSetting.SpanLength < 0)
                {
                    // the direction goes the other way
                    xStart = Math.Max(column + searchSetting.SpanLength + 1, 0);
                    xEnd = Math.Min(column + 1, srcState.NrOfNeedles);
                    segmentWidth = -1;
                }
                else
                {
                    xEnd = Math.Min(column + searchSetting.SpanLength, srcState.NrOfNeedles);
                }
            }

            IRowData rowData = null;
            IRowData iRowDataToFill = null;

            var layerFront = false /* other version: (searchSetting.Presetting & ExpandFlags.PresetLayerFront) != 0 */
                ? KwLayer.L0
                : NoLayer;
            var layerRear = false /* other version: (searchSetting.Presetting & ExpandFlags.PresetLayerRear) != 0 */
                ? KwLayer.L1
                : NoLayer;

            // ExpandDown is tested against the Odd bit of the row flags and ExpandUp against the
            // Even bit. A set bit means the search has to continue to the next CA block. Presets and
            // bits are another version's, so no row asks to continue.
            // other version:
            // if ((searchSetting.Presetting & ExpandFlags.ExpandDown) == ExpandFlags.ExpandDown)
            // {
            //     expandFlags |= ExpandFlags.Odd;
            // }
            //
            // if ((searchSetting.Presetting & ExpandFlags.ExpandUp) == ExpandFlags.ExpandUp)
            // {
            //     expandFlags |= ExpandFlags.Even;
            // }

            var uint1Row = (uint)aKnitRowIndexUidLut.Length;
            // RowData's Uid must map to a row index. An unmapped or too large Uid makes these
            // table reads throw.
            var u32Row = aUidKnitRowIndexLut[searchSetting.RowData.RowId];

            IRowData visRowData;

            var visRow = aKnitRowIndexVRowLut[u32Row];
            // lastVisRow is the last visual row of the CA run around the start, plus four. It
            // limits how far GetSearchRowBorder may look.
            var lastVisRow = GetLastValidVisualRowWithCaNr(visRow, searchSetting.CAKey, true);
            lastVisRow += 4;
            if (searchSetting.IsUp)
            {
                // With IsOnlyInVisualRow, the exclusive end becomes the first mapped row of the
                // next visual row; otherwise GetSearchRowBorder picks it. uint1Row starts as the
                // row count, so a missing next visual row leaves the rest of the band open.
                if (searchSetting.IsOnlyInVisualRow)
                {
                    if (visRow + 1 <= lastVisRow)
                    {
                        visRowData = GetFirstValidRowUidInLut(visRow + 1);
                        if (visRowData != null)
                        {
                            uint1Row = aUidKnitRowIndexLut[visRowData.RowId];
                        }
                    }
                }
                else
                {
                    uint1Row = GetSearchRowBorder(searchSetting.RowData.RowId, searchSetting.Presetting,
                        true, lastVisRow, searchSetting.Layer);
                }


                // Null here means rowUid's visual row has no mapped row at or after it, and the
                // search gives up with false.
                var nextRow = GetNextValidRowUidInLut(searchSetting.RowData.RowId, true);
                if (nextRow == null)
                {
                    return false;
                }

                // counter starts at the mapped row at or after the start row in its visual row,
                // which is the start row itself when it is mapped. If the settings name no layer,
                // that row's layer at column is used.
                counter = (int)aUidKnitRowIndexLut[nextRow.RowId];
                KwLayer layer;
                if (NoLayer != searchSetting.Layer)
                {
                    layer = searchSetting.Layer;
                }
                else
                {
                    layer = aLayers[counter][column];
                }

                x1 = column;

                // A colored needle in the span of the starting row moves the search on to the next
                // row, so the start row's own color is never reported.
                while (xStart <= x1 && x1 < xEnd)
                {
                    if (k16Empty != aColorFront[counter][x1].Key || k16Empty != aColorRear[counter][x1].Key)
                    {
                        counter++;
                        break;
                    }

                    x1 += segmentWidth;
                }

                firstMatch = true;
                downMoveToNextCaRow = false;
                // Rows without a row object are skipped. Each remaining row is scanned across the
                // span until a needle decides it.
                while (counter < uint1Row && counter < yUpperRange)
                {
                    if (null == aKnitRowIndexIUidLut[counter])
                    {
                        ++counter;
                        continue;
                    }

                    x1 = column;
                    hasNA = false;
                    while (xStart <= x1 && x1 < xEnd)
                    {
                        // hasNA records whether any scanned needle lies inside the form; it drives
                        // the column shift after the span scan.
                        if (NeedleActionId.OutsideForm != aNaFront[counter][x1])
                        {
                            hasNA = true;
                        }

                        if ((expandFlags & aEpFlags[counter][x1]) != 0)
                        {
                            downMoveToNextCaRow = true;
                        }

                        // The first colored needle decides the row. If the layer test passes, the
                        // row goes into rowData and counter jumps to the end bound, so the outer
                        // loop stops after this pass. A colored needle that fails the test ends
                        // only this row's scan.
                        if (k16Empty != aColorFront[counter][x1].Key || k16Empty != aColorRear[counter][x1].Key)
                        {
                            if ((allPresettingFlagsFalse &&
                                 (layerFront == aLayers[counter][x1] || layerRear == aLayers[counter][x1] ||
                                  (NoLayer == layerFront && NoLayer == layerRear)))
                                || (!allPresettingFlagsFalse && !downMoveToNextCaRow &&
                                    (layer == aLayers[counter][x1] || NoLayer == layer)))
                            {
                                rowData = aKnitRowIndexIUidLut[counter];
                                // step out of loop as there is a color change found which is not empty
                                counter = (int)uint1Row;
                                break;
                            }

                            if (!downMoveToNextCaRow || allPresettingFlagsFalse ||
                                (layer != aLayers[counter][x1] && NoLayer == layer))
                            {
                                break;
                            }

                            downMoveToNextCaRow = false;
                            if (searchSetting.IsOnlyInVisualRow || null == aKnitRowIndexIUidLut[counter] ||
                                uint.MaxValue == aKnitRowIndexUidLut[counter])
                            {
                                break;
                            }

                            uint1Row = GetSearchRowBorder(aKnitRowIndexUidLut[counter], searchSetting.Presetting,
                                true, lastVisRow, layer);
                            break;
                        }

                        // Only needles without color reach this test. A needle whose expand flags
                        // share a bit with Presetting adds the row and those flags. The first such
                        // hit also moves the end bound to the first mapped row of the next visual
                        // row, so later hits must come from the same visual row.
                        if ((searchSetting.Presetting & aEpFlags[counter][x1]) != 0)
                        {
                            searchSetting.PresetUidRows.Add((aKnitRowIndexIUidLut[counter], aEpFlags[counter][x1]));
                            if (firstMatch)
                            {
                                visRow = aKnitRowIndexVRowLut[counter];
                                visRowData = GetFirstValidRowUidInLut(visRow + 1);
                                uint1Row = (null != visRowData)
                                    ? aUidKnitRowIndexLut[visRowData.RowId]
                                    : (uint)aKnitRowIndexUidLut.Length;
                                firstMatch = false;
                            }

                            break;
                        }

                        x1 += segmentWidth;
                    } // while

                    // When presetting is requested and the whole span lies outside the form, the
                    // span is moved onto the form for the following rows. The nearer inside needle
                    // wins, the right one on a tie. Example: column 10, width 3, form starting at
                    // 14 to the right and ending at 8 to the left: the distances are 4 and 2, so
                    // column becomes 8 - 3 = 5 and the span [5, 8). A row with no inside needle on
                    // either side is skipped.
                    if (!hasNA && !allPresettingFlagsFalse)
                    {
                        var row = aKnitRowIndexIUidLut[counter];
                        int preCount;
                        int postCount;
                        preCount = postCount = int.MaxValue;
                        var offsetRight = GetLastInsideFormPositionInDir(row.RowId, column, false);
                        var offsetLeft = GetLastInsideFormPositionInDir(row.RowId, column, true);
                        if (-1 == offsetRight && -1 == offsetLeft)
                        {
                            ++counter;
                            continue;
                        }

                        if (-1 != offsetRight)
                        {
                            preCount = Math.Abs(column - offsetRight);
                        }

                        if (-1 != offsetLeft)
                        {
                            postCount = Math.Abs(column - offsetLeft);
                        }

                        if (preCount <= postCount)
                        {
                            if (int.MaxValue == preCount)
                            {
                                return false;
                            }

                            column = offsetRight;
                        }
                        else
                        {
                            column = offsetLeft - intCntPresettingWidth;
                        }

                        xEnd = Math.Min(column + intCntPresettingWidth, srcState.NrOfNeedles);
                        xStart = Math.Max(column, 0);
                    }

                    ++counter;
                } // while

                // Presetting hits take priority: any entry in the list, including ones the caller
                // put there, returns true.
                if (searchSetting.PresetUidRows.Any())
                {
                    return true;
                }

                if (allPresettingFlagsFalse || !downMoveToNextCaRow)
                {
                    // A colored row found without presetting hits is added with ExpandFlags.None
                    // while the result stays false. Outside Kw mode, it is replaced by the first
                    // mapped row of the visual row after visRow when that row comes earlier in row
                    // order.
                    if (null != rowData && uint.MaxValue != rowData.RowId)
                    {
                        if (!isKwMode)
                        {
                            visRowData = GetFirstValidRowUidInLut(visRow + 1);
                            if ((null != visRowData) &&
                                aUidKnitRowIndexLut[visRowData.RowId] < aUidKnitRowIndexLut[rowData.RowId])
                            {
                                rowData = visRowData;
                            }
                        }

                        searchSetting.PresetUidRows.Add((rowData, ExpandFlags.None));
                    }
                }

                return false;
            }

            // Downward search. searchVisUpRow is an exclusive lower bound: with IsOnlyInVisualRow
            // it is the last mapped row of the previous visual row, otherwise GetSearchRowBorder's
            // result. For visual row 0 with IsOnlyInVisualRow it stays uint.MaxValue, which no
            // counter exceeds, so no row is searched.
            uint searchVisUpRow;
            if (searchSetting.IsOnlyInVisualRow)
            {
                searchVisUpRow = uint.MaxValue;
                if (0 < visRow)
                {
                    visRowData = GetLastValidRowUidInLut(visRow - 1);
                    if (visRowData != null)
                    {
                        searchVisUpRow = aUidKnitRowIndexLut[visRowData.RowId];
                    }
                }
            }
            else
            {
                searchVisUpRow = GetSearchRowBorder(searchSetting.RowData.RowId, searchSetting.Presetting,
                    searchSetting.IsUp, lastVisRow, searchSetting.Layer);
            }

            var nextRowUidBelow = GetNextValidRowUidInLut(searchSetting.RowData.RowId, searchSetting.IsUp);
            if (nextRowUidBelow == null)
            {
                return false;
            }

            // counter starts at the start row when it is mapped, else at the nearest earlier
            // mapped row of its visual row. layer1 is that row's layer at column and serves as the
            // layer filter below.
            counter = (int)aUidKnitRowIndexLut[nextRowUidBelow.RowId];
            var layer1 = aLayers[counter][column];
            x1 = column;

            // A colored needle in the start row's span moves the search one row down only when
            // presetting flags are set.
            if (!allPresettingFlagsFalse)
            {
                while (xStart <= x1 && x1 < xEnd)
                {
                    if (k16Empty != aColorFront[counter][x1].Key || k16Empty != aColorRear[counter][x1].Key)
                    {
                        counter--;
                        break;
                    }

                    x1 += segmentWidth;
                }
            }

            firstMatch = true;
            downMoveToNextCaRow = false;
            // Walks down while the row stays above the exclusive bound and inside the band.
            while (searchVisUpRow < counter && yLowerRange <= counter)
            {
                // Here rows are skipped when the state no longer knows their Uid, rather than when
                // the row object is null.
                if (null == srcState.GetRowByUid(aKnitRowIndexUidLut[counter]))
                {
                    counter--;
                    continue;
                }

                x1 = column;
                hasNA = false;
                while (xStart <= x1 && x1 < xEnd)
                {
                    if (NeedleActionId.OutsideForm != aNaFront[counter][x1])
                    {
                        hasNA = true;
                    }

                    if ((expandFlags & aEpFlags[counter][x1]) != 0)
                    {
                        downMoveToNextCaRow = true;
                    }

                    if (k16Empty != aColorFront[counter][x1].Key || k16Empty != aColorRear[counter][x1].Key)
                    {
                        if ((allPresettingFlagsFalse &&
                             (layerFront == aLayers[counter][x1] || layerRear == aLayers[counter][x1] ||
                              (NoLayer == layerFront && NoLayer == layerRear)))
                            || (!allPresettingFlagsFalse && !downMoveToNextCaRow &&
                                (layer1 == aLayers[counter][x1] || NoLayer == layer1)))
                        {
                            iRowDataToFill = aKnitRowIndexIUidLut[counter];
                            // step out of loop as there is a color change found which is not empty
                            counter = (int)searchVisUpRow;
                            break;
                        }

                        if (!downMoveToNextCaRow || allPresettingFlagsFalse ||
                            (layer1 != aLayers[counter][x1] && NoLayer == layer1))
                        {
                            break;
                        }

                        downMoveToNextCaRow = false;
                        if (searchSetting.IsOnlyInVisualRow ||
                            null == srcState.GetRowByUid(aKnitRowIndexUidLut[counter]) ||
                            uint.MaxValue == aKnitRowIndexUidLut[counter])
                        {
                            break;
                        }

                        searchVisUpRow = GetSearchRowBorder(aKnitRowIndexUidLut[counter], searchSetting.Presetting,
                            searchSetting.IsUp, lastVisRow, layer1);
                        break;
                    }

                    // The first presetting hit narrows the lower bound to the last mapped row of
                    // the visual row below the hit, or 0 when there is none. This keeps further
                    // hits within the hit's visual row.
                    if ((searchSetting.Presetting & aEpFlags[counter][x1]) != 0)
                    {
                        searchSetting.PresetUidRows.Add((aKnitRowIndexIUidLut[counter], aEpFlags[counter][x1]));
                        if (firstMatch)
                        {
                            visRow = aKnitRowIndexVRowLut[counter];
                            visRowData = GetLastValidRowUidInLut(visRow - 1);
                            if (visRowData != null)
                            {
                                searchVisUpRow = aUidKnitRowIndexLut[visRowData.RowId];
                            }
                            else
                            {
                                searchVisUpRow = 0;
                            }

                            firstMatch = false;
                        }

                        break;
                    }

                    x1 += segmentWidth;
                } // while

                // Same column shift onto the form as in the upward search.
                if (!hasNA && !allPresettingFlagsFalse)
                {
                    var row = aKnitRowIndexIUidLut[counter];
                    int preCount;
                    int postCount;
                    preCount = postCount = int.MaxValue;
                    var offsetRight = GetLastInsideFormPositionInDir(row.RowId, column, false);
                    var offsetLeft = GetLastInsideFormPositionInDir(row.RowId, column, true);
                    if (-1 == offsetRight && -1 == offsetLeft)
                    {
                        --counter;
                        continue;
                    }

                    if (-1 != offsetRight)
                    {
                        preCount = Math.Abs(column - offsetRight);
                    }

                    if (-1 != offsetLeft)
                    {
                        postCount = Math.Abs(column - offsetLeft);
                    }

                    if (preCount <= postCount)
                    {
                        if (int.MaxValue == preCount)
                        {
                            return false;
                        }

                        column = offsetRight;
                    }
                    else
                    {
                        column = offsetLeft - intCntPresettingWidth;
                    }

                    xEnd = Math.Min(column + intCntPresettingWidth, srcState.NrOfNeedles);
                    xStart = Math.Max(column, 0);
                }

                --counter;
            } // while

            if (searchSetting.PresetUidRows.Any())
            {
                return true;
            }

            // Outside Kw mode, the found row is replaced by the last mapped row of the visual row
            // below visRow when that row lies higher in row order.
            if (allPresettingFlagsFalse || !downMoveToNextCaRow)
            {
                if (null != iRowDataToFill)
                {
                    if (!isKwMode)
                    {
                        visRowData = GetLastValidRowUidInLut(visRow - 1);
                        if ((null != visRowData) &&
                            aUidKnitRowIndexLut[visRowData.RowId] > aUidKnitRowIndexLut[iRowDataToFill.RowId])
                        {
                            iRowDataToFill = visRowData;
                        }
                    }

                    searchSetting.PresetUidRows.Add((iRowDataToFill, ExpandFlags.None));
                }
            }

            return false;
        }

        /// <summary>
        /// Collects rows, up or down from the start row, whose needles around searchSetting.Column
        /// carry the wanted color. Each is added with its expand flags to PresetUidRows, and the
        /// result tells whether the list holds any entry. On each row two cursors fan out from the
        /// column: kXMin moves right toward xEnd, and kXMax moves left toward
        /// intCntPresettingWidth, but only when the settings carry no CA key. At most one entry is
        /// added per row. A needle with a KE key on the wanted layer that was not recorded ends the
        /// whole search.
        /// </summary>
        public bool SearchPresettingColor(ISearchSettings searchSetting)
        {
            int intCntPresettingWidth, xEnd;
            uint visualRowNumber;
            var k16Empty = Key16.Empty.Key;
            var ke16Empty = KeKey16.Empty.Key;

            if (null == searchSetting)
            {
                return false;
            }

            var isPresettingPromotedWork = false;

            var upDirection = searchSetting.IsUp;
            var KnittingColumn = searchSetting.Column;
            // RowData must be non-null and mapped; its row index feeds the visual row lookup
            // directly.
            var uiCurUid = aUidKnitRowIndexLut[searchSetting.RowData.RowId];
            var uiCurVis = aKnitRowIndexVRowLut[uiCurUid];

            // isChangeNeeded holds when the settings carry the empty CA key. It enables the
            // leftward cursor and lets needles with a KE key qualify.
            var isChangeNeeded = ke16Empty == searchSetting.CAKey.Key;
            if (upDirection)
            {
                // Window: xEnd = min(column + SpanLength, needles), exclusive, and
                // intCntPresettingWidth = max(column - SpanLength, 0) as the lowest needle. Column
                // 20 with span 5 gives needles 15 to 24. A SpanLength of 0 puts xEnd on the
                // column, so no needle is scanned.
                xEnd = Math.Min(KnittingColumn + searchSetting.SpanLength, srcState.NrOfNeedles);

                intCntPresettingWidth = Math.Max(KnittingColumn - searchSetting.SpanLength, 0);

                // With a CA key, the last visual row searched is the start's own (with
                // IsOnlyInVisualRow) or the end of the CA run around it.
                if (!isChangeNeeded)
                {
                    if (searchSetting.IsOnlyInVisualRow)
                    {
                        visualRowNumber = uiCurVis;
                    }
                    else
                    {
                        visualRowNumber = GetLastValidVisualRowWithCaNr(uiCurVis, searchSetting.CAKey, upDirection);
                    }
                }
                else
                {
                    // Without a CA key, the limit is the visual row of the next mapped row. The
                    // window is replaced by the form positions that GetLastInsideFormPositionInDir
                    // returns on each side of the column in that row.
                    var row0 = GetNextValidRowUidInLut(searchSetting.RowData.RowId, true);
                    if (row0 == null)
                    {
                        return false;
                    }

                    visualRowNumber = GetVisualRowOfUidRow(row0.RowId);
                    var offset = GetLastInsideFormPositionInDir(row0.RowId, KnittingColumn, true);
                    if (-1 != offset)
                    {
                        intCntPresettingWidth = offset;
                    }

                    offset = GetLastInsideFormPositionInDir(row0.RowId, KnittingColumn, false);
                    if (-1 != offset)
                    {
                        xEnd = offset;
                    }
                }

                var row1 = GetLastValidRowUidInLut(visualRowNumber);
                if (row1 == null)
                {
                    return false;
                }
                
                // Row index of the last mapped row of the limiting visual row; the walk includes
                // it.
                var searchStopUid = aUidKnitRowIndexLut[row1.RowId];

                // find the upper starting point
                var rowData = GetNextValidRowUidInLut(searchSetting.RowData.RowId, true);
                if (rowData == null)
                {
                    return false;
                }
                    
                // The walk starts one row above the mapped row at or after the start, so the start
                // row itself is never examined.
                var uiCounter = aUidKnitRowIndexLut[rowData.RowId];
                uiCounter++;

                var uiCounterFound = uint.MaxValue;
                var uiContinueSearch = uint.MaxValue;

                // Bounded by the stop row, by the cached band and, because uiCounter is unsigned,
                // by uint.MaxValue.
                for (; uiCounter <= searchStopUid
                       && uiCounter < yUpperRange
                       && uiCounter < uint.MaxValue
                       ; uiCounter++)
                {
                    // find the matching value on the way up
                    var kXMin = KnittingColumn;
                    var kXMax = KnittingColumn;


                    while (kXMin < xEnd && intCntPresettingWidth <= kXMax)
                    {
                        // A needle qualifies when it is colored, matches ColorIndex (any color if
                        // ColorIndex is empty), and either has no KE key or has one while
                        // isChangeNeeded holds. If it also passes the layer filter, its row and
                        // expand flags are added and the while loop ends, moving on to the next
                        // row.
                        if (k16Empty == searchSetting.ColorIndex.Key
                            || searchSetting.ColorIndex.Key == aColorFront[uiCounter][kXMin].Key
                            || searchSetting.ColorIndex.Key == aColorRear[uiCounter][kXMin].Key)
                        {
                            // skip empty positions                        
                            if (k16Empty != aColorFront[uiCounter][kXMin].Key ||
                                k16Empty != aColorRear[uiCounter][kXMin].Key)
                            {
                                if ((ke16Empty == aKeKeys[uiCounter][kXMin].Key &&
                                     (!isPresettingPromotedWork || uiCounter <= uiCounterFound)) ||
                                    ((ke16Empty != aKeKeys[uiCounter][kXMin].Key
                                      && false /* other version: 0 != (aEpFlags[uiCounter][kXMin] & ExpandFlags.Wait) */)
                                     || (ke16Empty != aKeKeys[uiCounter][kXMin].Key && isChangeNeeded)
                                     || (ke16Empty != aKeKeys[uiCounter][kXMin].Key &&
                                         !(uiCounter > uiCounterFound) && isPresettingPromotedWork)))
                                {
                                    if (NoLayer == searchSetting.Layer
                                        || searchSetting.Layer == aLayers[uiCounter][kXMin])
                                    {
                                        // matching row found now the density needs to be calculated for the presetting
                                        searchSetting.PresetUidRows.Add((aKnitRowIndexIUidLut[uiCounter],
                                            aEpFlags[uiCounter][kXMin]));
                                        break;
                                    }
                                } // if
                            }
                        } // if

                        // A needle with a KE key that was not recorded stops the whole search once
                        // it passes the layer filter, even when its color did not match.
                        if (ke16Empty != aKeKeys[uiCounter][kXMin].Key && !isPresettingPromotedWork
                            || isPresettingPromotedWork && (uiContinueSearch == uiCounter
                                                            || uint.MaxValue == uiContinueSearch
                                                            || uiCounter > uiCounterFound))
                        {
                            if (NoLayer == searchSetting.Layer
                                || searchSetting.Layer == aLayers[uiCounter][kXMin])
                            {
                                return searchSetting.PresetUidRows.Any();
                            }
                        }

                        // search on the same height should have only the presetting values
                        if (kXMin < xEnd - 1)
                        {
                            // kXMin advances until it reaches xEnd - 1 and then stays there while
                            // kXMax keeps moving.
                            kXMin++;
                        }

                        // The leftward cursor is examined only when there is no CA key. There any
                        // colored needle qualifies, and a KE-keyed needle that still was not
                        // recorded ends the search.
                        if (isChangeNeeded)
                        {
                            // skip empty positions                        
                            if (k16Empty != aColorFront[uiCounter][kXMax].Key ||
                                k16Empty != aColorRear[uiCounter][kXMax].Key)
                            {
                                if ((ke16Empty == aKeKeys[uiCounter][kXMax].Key ||
                                     ((ke16Empty != aKeKeys[uiCounter][kXMax].Key
                                       && false /* other version: 0 != (aEpFlags[uiCounter][kXMax] & ExpandFlags.Wait) */)) ||
                                     (ke16Empty != aKeKeys[uiCounter][kXMax].Key && isChangeNeeded)))
                                {
                                    if (NoLayer == searchSetting.Layer
                                        || searchSetting.Layer == aLayers[uiCounter][kXMax])
                                    {
                                        // matching row found now the density needs to be calculated for the presetting
                                        searchSetting.PresetUidRows.Add((aKnitRowIndexIUidLut[uiCounter],
                                            aEpFlags[uiCounter][kXMax]));
                                        break;
                                    }
                                } // if

                                if ((ke16Empty != aKeKeys[uiCounter][kXMax].Key))
                                {
                                    if (NoLayer == searchSetting.Layer
                                        || searchSetting.Layer == aLayers[uiCounter][kXMax])
                                    {
                                        return searchSetting.PresetUidRows.Any();
                                    }
                                } // if
                            }
                        } // if

                        // go down the pattern while searching on each needle to the pre-setting
                        if (intCntPresettingWidth < kXMax)
                        {
                            kXMax--;
                        }

                        // The loop ends once both cursors have been moved onto their limits.
                        // Example with column 20, xEnd 22 and lower limit 19: after needle 20, the
                        // cursors step to 21 and 19 and the loop stops.
                        if (kXMin == xEnd - 1 &&
                            kXMax == intCntPresettingWidth)
                        {
                            break;
                        }
                    } // while
                } // for

                // The result reflects every entry in the list, not only the ones this call added.
                return searchSetting.PresetUidRows.Any();
            }

            // down direction loop
            xEnd = Math.Min(KnittingColumn + searchSetting.SpanLength, srcState.NrOfNeedles);

            intCntPresettingWidth = Math.Max(KnittingColumn - searchSetting.SpanLength, 0);

            // Downward search with the same window rules. With a CA key,
            // GetLastValidVisualRowWithCaNr is asked in the downward sense and yields the start of
            // the CA run.
            if (!isChangeNeeded)
            {
                if (searchSetting.IsOnlyInVisualRow)
                {
                    visualRowNumber = uiCurVis;
                }
                else
                {
                    visualRowNumber = GetLastValidVisualRowWithCaNr(uiCurVis, searchSetting.CAKey, upDirection);
                }
            }
            else
            {
                var row1 = GetNextValidRowUidInLut(searchSetting.RowData.RowId, false);
                if (row1 == null)
                {
                    return false;
                }
                    
                visualRowNumber = GetVisualRowOfUidRow(row1.RowId);
                var offset = GetLastInsideFormPositionInDir(row1.RowId, KnittingColumn, true);
                if (-1 != offset)
                {
                    intCntPresettingWidth = offset;
                }

                offset = GetLastInsideFormPositionInDir(row1.RowId, KnittingColumn, false);
                if (-1 != offset)
                {
                    xEnd = offset;
                }
            }

            var row3 = GetFirstValidRowUidInLut(visualRowNumber);
            if (row3 == null)
            {
                return false;
            }

            // Row index of the first mapped row of the limiting visual row; the walk goes down to
            // it inclusively.
            var stopUid = aUidKnitRowIndexLut[row3.RowId];

            // find the upper starting point
            var row2 = GetNextValidRowUidInLut(searchSetting.RowData.RowId, upDirection);
            if (row2 == null)
            {
                return false;
            }

            var uiRowCounter = aUidKnitRowIndexLut[row2.RowId];
            var counterFound = uint.MaxValue;
            var continueSearch = uint.MaxValue;

            // Starts one row below the mapped row found from the start, so the start row is never
            // examined. The walk stays within the cached band and stops when the unsigned counter
            // wraps below 0.
            uiRowCounter--;
            for (;
                 uiRowCounter >= stopUid
                 && yLowerRange <= uiRowCounter
                 && uiRowCounter < uint.MaxValue
                 ; --uiRowCounter)
            {
                // find the matching value on the way down
                var kxMin = KnittingColumn;
                var kxMax = KnittingColumn;
                while (kxMin < xEnd && intCntPresettingWidth <= kxMax)
                {
                    if (k16Empty == searchSetting.ColorIndex.Key
                        || searchSetting.ColorIndex.Key == aColorFront[uiRowCounter][kxMin].Key
                        || searchSetting.ColorIndex.Key == aColorRear[uiRowCounter][kxMin].Key)
                    {
                        // skip empty positions                        
                        if (k16Empty != aColorFront[uiRowCounter][kxMin].Key
                            || k16Empty != aColorRear[uiRowCounter][kxMin].Key)
                        {
                            if ((ke16Empty == aKeKeys[uiRowCounter][kxMin].Key &&
                                 (!isPresettingPromotedWork || counterFound <= uiRowCounter))
                                || ((ke16Empty != aKeKeys[uiRowCounter][kxMin].Key
                                     && false /* other version: 0 != (aEpFlags[uiRowCounter][kxMin] & ExpandFlags.Wait) */)
                                    || (ke16Empty != aKeKeys[uiRowCounter][kxMin].Key && isChangeNeeded)
                                    || (ke16Empty != aKeKeys[uiRowCounter][kxMin].Key &&
                                        !(counterFound > uiRowCounter) && isPresettingPromotedWork)))
                            {
                                if (NoLayer == searchSetting.Layer
                                    || searchSetting.Layer == aLayers[uiRowCounter][kxMin])
                                {
                                    // matching row found now the density needs to be calculated for the presetting
                                    searchSetting.PresetUidRows.Add((aKnitRowIndexIUidLut[uiRowCounter],
                                        aEpFlags[uiRowCounter][kxMin]));
                                    break;
                                }
                            } // if
                        }
                    } // if

                    if ((ke16Empty != aKeKeys[uiRowCounter][kxMin].Key && !isPresettingPromotedWork) ||
                        (isPresettingPromotedWork && (continueSearch == uiRowCounter
                                                      || uint.MaxValue == continueSearch
                                                      || uiRowCounter < counterFound)))
                    {
                        if (NoLayer == searchSetting.Layer
                            || searchSetting.Layer == aLayers[uiRowCounter][kxMin])
                        {
                            return searchSetting.PresetUidRows.Any();
                        }
                    }

                    // search on the same height should have only the presetting values
                    if (kxMin < xEnd - 1)
                    {
                        kxMin++;
                    }

                    if (isChangeNeeded)
                    {
                        // skip empty positions                        
                        if (k16Empty != aColorFront[uiRowCounter][kxMax].Key
                            || k16Empty != aColorRear[uiRowCounter][kxMax].Key)
                        {
                            if ((ke16Empty == aKeKeys[uiRowCounter][kxMax].Key)
                                || ((ke16Empty != aKeKeys[uiRowCounter][kxMax].Key
                                     && false /* other version: 0 != (aEpFlags[uiRowCounter][kxMax] & ExpandFlags.Wait) */))
                                || (ke16Empty != aKeKeys[uiRowCounter][kxMax].Key && isChangeNeeded))
                            {
                                if (NoLayer == searchSetting.Layer
                                    || searchSetting.Layer == aLayers[uiRowCounter][kxMax])
                                {
                                    // matching row found now the density needs to be calculated for the presetting
                                    searchSetting.PresetUidRows.Add((aKnitRowIndexIUidLut[uiRowCounter],
                                        aEpFlags[uiRowCounter][kxMax]));
                                    break;
                                }
                            } // if

                            if (ke16Empty != aKeKeys[uiRowCounter][kxMax].Key)
                            {
                                if (NoLayer == searchSetting.Layer
                                    || searchSetting.Layer == aLayers[uiRowCounter][kxMax])
                                {
                                    return searchSetting.PresetUidRows.Any();
                                }
                            } // if
                        }
                    } // if

                    // go down the pattern while searching on each needle to the pre-setting
                    if (intCntPresettingWidth < kxMax)
                    {
                        kxMax--;
                    }

                    if (kxMin == xEnd - 1 &&
                        kxMax == intCntPresettingWidth)
                    {
                        break;
                    }
                } // while catch color 
            } // for

            return searchSetting.PresetUidRows.Any();
        }

        /// <summary>
        /// Works on the rows from fromRowIndex to toRowIndex, inclusive. It clears the live front
        /// and rear colors of needles whose cached front and rear colors are both set while both
        /// live actions pass IsEmptyOrNANot, then writes the changed arrays back. Rows left with no
        /// such action and no color, and IsEmptyOrNANotRow rows whose expand flags are all None,
        /// are then removed from the state. A row is kept if a back reference pin names its Uid or
        /// it is alone in its visual row. The cached arrays are not rebuilt.
        /// </summary>
        public void ClearColorPositionsWithoutNaOrKe(int fromRowIndex, int toRowIndex, List<EvidenceMessage> theErrorList)
        {
            int lowerRowIndex = fromRowIndex;
            int upperRowIndex = toRowIndex;

            var k16Empty = Key16.Empty.Key;
            var ke16Empty = KeKey16.Empty.Key;

            // Negative bounds are raised to 0, and reversed bounds are swapped. The swap uses the
            // original arguments, so from 5 and to -3 give the range -3 to 5, which the loop then
            // starts no lower than yLowerRange.
            if (lowerRowIndex < 0)
            {
                lowerRowIndex = 0;
            }

            if (upperRowIndex < 0)
            {
                upperRowIndex = 0;
            }

            if (lowerRowIndex > upperRowIndex)
            {
                lowerRowIndex = toRowIndex;
                upperRowIndex = fromRowIndex;
            }

            // Uids named by back reference pins in the error list are collected so the removal
            // pass leaves those rows in place.
            var backReferenceUids = new HashSet<uint>();
            if (null != theErrorList)
            {
                foreach (var ems in theErrorList)
                {
                    if (null != ems)
                    {
                        foreach (var pp in ems.Data.BackReferencePins.PinPositions)
                        {
                            backReferenceUids.Add(pp.Item2);
                        }
                    }
                }
            }

            var repairRows = new List<IRowData>();
            // Walks only the row indices of the cached band. The cached colors choose the needles,
            // but the edits go to the live needle data of the row object.
            for (var currentRowIndex = Math.Max(lowerRowIndex, yLowerRange); currentRowIndex <= upperRowIndex && currentRowIndex < yUpperRange;
                 currentRowIndex++)
            {
                var uiVisual = aKnitRowIndexVRowLut[currentRowIndex];
                // Rows whose visual row lies outside the CA table or carries no CA key are left
                // untouched.
                if (uiVisual >= aCaRowLut.Length)
                {
                    continue;
                }

                if (ke16Empty == aCaRowLut[uiVisual].Key)
                {
                    continue;
                }

                var iRowData = aKnitRowIndexIUidLut[currentRowIndex];
                if (null == iRowData)
                {
                    continue;
                }

                var x = 0;
                var hasColor = false;
                var hasNA = false;
                var hasEP = false;
                var hasIPColorChanged = false;
                var hasIPKeChanged = false;
                INeedleDataNeedleActionFrontRw needleActionsFront = null;
                INeedleDataNeedleActionRearRw needleActionsRear = null;
                INeedleDataColorIndexFrontRw needleColorFronts = null;
                INeedleDataColorIndexRearRw needleColorRears = null;
                if (ke16Empty != aCaRowLut[uiVisual].Key)
                {
                    for (; x < nNeedleCount; x++)
                    {
                        // The writable front and rear needle action arrays are fetched once, at
                        // the first colored needle of the row.
                        if (!hasColor)
                        {
                            if (k16Empty != aColorFront[currentRowIndex][x].Key ||
                                k16Empty != aColorRear[currentRowIndex][x].Key)
                            {
                                hasColor = true;
                                needleActionsFront = iRowData.GetOrDefault<INeedleDataNeedleActionFront>(
                                    NeedleDataKind.NeedleActionFront).GetWriteable();
                                needleActionsRear = iRowData.GetOrDefault<INeedleDataNeedleActionRear>(
                                    NeedleDataKind.NeedleActionRear).GetWriteable();
                            }
                        }

                        // Both cached colors must be set and both live actions must pass
                        // IsEmptyOrNANot. Only then are the live front and rear colors of that
                        // needle cleared; each color array is fetched on first use.
                        if (hasColor && k16Empty != aColorFront[currentRowIndex][x].Key &&
                            NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionsFront[x])
                            && k16Empty != aColorRear[currentRowIndex][x].Key &&
                            NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionsRear[x]))
                        {
                            if (!hasNA)
                            {
                                needleColorFronts = iRowData.GetOrDefault<INeedleDataColorIndexFront>(
                                    NeedleDataKind.ColorIndexFront).GetWriteable();
                            }

                            hasNA = true;
                            if (null != needleColorFronts && k16Empty != needleColorFronts[x].Key)
                            {
                                needleColorFronts[x] = Key16.Empty;
                                hasIPColorChanged = true;
                            }

                            if (!hasEP)
                            {
                                needleColorRears = iRowData.GetOrDefault<INeedleDataColorIndexRear>(
                                    NeedleDataKind.ColorIndexRear).GetWriteable();
                            }

                            hasEP = true;
                            if (null != needleColorRears && k16Empty != needleColorRears[x].Key)
                            {
                                needleColorRears[x] = Key16.Empty;
                                hasIPKeChanged = true;
                            }
                        }
                    }
                }

                // Writable copies are stored back with Set only when they changed.
                if (hasIPColorChanged)
                {
                    iRowData.Set(NeedleDataKind.ColorIndexFront, needleColorFronts);
                }

                if (hasIPKeChanged)
                {
                    iRowData.Set(NeedleDataKind.ColorIndexRear, needleColorRears);
                }

                // A changed row joins the removal list when every front and rear action passes
                // IsEmptyOrNANot and no front or rear color is left.
                if (hasIPColorChanged || hasIPKeChanged)
                {
                    if (needleActionsFront.All(i => NeedleActionIdExtensionInData.IsEmptyOrNANot(i)) &&
                        needleActionsRear.All(i => NeedleActionIdExtensionInData.IsEmptyOrNANot(i)))
                    {
                        if (null == needleColorFronts || needleColorFronts.All(i => k16Empty == i.Key))
                        {
                            if (null == needleColorRears || needleColorRears.All(i => k16Empty == i.Key))
                            {
                                repairRows.Add(iRowData);
                            }
                        }
                    }
                }

                // internal check to remove expanded flags in rows which are outside of the pattern
                if (iRowData.IsEmptyOrNANotRow)
                {
                    // Such a row joins the list when the filtered sequence is empty, that is, when
                    // every expand flag is None.
                    var efRw = iRowData.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).GetWriteable();
                    if (null != efRw)
                    {
                        if (efRw
                            .Where(i => ExpandFlags.None != i)
                            .All(i => false /* other version: ExpandFlags.PresetLayerFront <= i && ExpandFlags.Even >= i */))
                        {
                            repairRows.Add(iRowData);
                        }
                    }
                }
            } // end for each row

            // remove all rows which contain empty patterns for A and P but still contain KE
            var allRows = repairRows.ToArray();
            // Removal runs from the end of the list backward, skipping null rows and rows
            // protected by a back reference pin.
            for (var i = allRows.Length - 1; 0 <= i; --i)
            {
                var row = allRows[i];
                if (null != row && !backReferenceUids.Contains(row.RowId))
                {
                    var cd = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    if (cd?.KnittingSystemInstruction != null
                        && false /* other version: IControlDataEnums.KnittingSystem.F == (cd.KnittingSystemInstruction ?? IControlDataEnums.KnittingSystem.F) */)
                    {
                        continue;
                    }

                    // The visual row is listed with both design and technic rows. A row alone in
                    // its visual row is never removed.
                    var visRowEnum = ik.GetVisRowRange(srcState, row.RowId, RowDataType.DesignRowType | RowDataType.TechnicRowType, out _);
                    var rows = visRowEnum?.ToList();
                    if (1 < rows?.Count())
                    {
                        var pos = rows.IndexOf(row);

                        IRowData preRow = null;
                        if (-1 != pos)
                        {
                            // The neighbour that receives the row's form data is the row before it
                            // in the listing, or the second row when it is first. A row missing
                            // from the listing is still removed, without a copy.
                            preRow = 0 == pos ? rows.ElementAt(1) : rows.ElementAt(pos - 1);
                        }

                        if (null != preRow)
                        {
                            var ke = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                            var keL1 = row.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).GetWriteable();
                            var shape = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                            var shapeL1 = row.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();

                            // Form module keys and form flags are copied only when the row has a
                            // non-empty form module key. The copy runs over the neighbour's array
                            // length, so the row's arrays must be at least that long. The L1 pair
                            // is handled the same way.
                            if (null != ke && null != shape)
                            {
                                if (ke.Any(a => ke16Empty != a.Key))
                                {
                                    var preKeTmp = preRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                                    var preShapeBorderTmp =
                                        preRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                                    for (var c = 0; c < preKeTmp.Length; c++)
                                    {
                                        preKeTmp[c] = ke[c];
                                        preShapeBorderTmp[c] = shape[c];
                                    }

                                    preRow.Set(NeedleDataKind.FormModuleKey, preKeTmp);
                                    preRow.Set(NeedleDataKind.FormFlags, preShapeBorderTmp);
                                }
                            }

                            if (null != keL1 && null != shapeL1)
                            {
                                if (keL1.Any(a => ke16Empty != a.Key))
                                {
                                    var preKeTmp = preRow.GetOrDefault<INeedleDataFormModuleKeyL1>(
                                        NeedleDataKind.FormModuleKeyL1).GetWriteable();
                                    var preShapeBorderTmp =
                                        preRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
                                    for (var c = 0; c < preKeTmp.Length; c++)
                                    {
                                        preKeTmp[c] = keL1[c];
                                        preShapeBorderTmp[c] = shapeL1[c];
                                    }

                                    preRow.Set(NeedleDataKind.FormModuleKeyL1, preKeTmp);
                                    preRow.Set(NeedleDataKind.FormFlagsL1, preShapeBorderTmp);
                                }
                            }
                        }

                        // Removal acts on the state only; this object's tables still list the
                        // removed row.
                        srcState.RemoveRow(row);
                    }
                }
            } // end for
        }

        /// <summary>
        /// Returns the Uid of the nearest row with IsKnitRow from rowUid in the given direction, or
        /// uint.MaxValue if none lies within the cached band. The scan starts at the mapped row
        /// found in rowUid's visual row. If that visual row has no mapped row, the start is the
        /// first mapped row of the following visual rows, searched upward whatever isUp says. It
        /// returns uint.MaxValue once the last visual row is passed.
        /// </summary>
        public uint GetNextKnittingRow(uint rowUid, bool isUp)
        {
            var uiNext = GetNextValidRowUidInLut(rowUid, isUp);
            if (null == uiNext)
            {
                // The state must still know rowUid here, because its visual row number is read
                // without a null check.
                var currentStartVisualRow = (uint)srcState.GetRowByUid(rowUid).VisualRowNumber + 1;
                var m_iStopRow = srcState.NrOfVisualRows - 1;
                while ((uiNext = GetFirstValidRowUidInLut(currentStartVisualRow)) == null)
                {
                    currentStartVisualRow++;
                    if (m_iStopRow < currentStartVisualRow)
                    {
                        return uint.MaxValue;
                    }
                }
            }

            // Start index of the scan in the chosen direction.
            var uiUidIndex = (int)aUidKnitRowIndexLut[uiNext.RowId];

            if (isUp)
            {
                // The found row is skipped only when it is rowUid itself; a replacement row is
                // tested.
                if (rowUid == uiNext.RowId)
                {
                    uiUidIndex++;
                }

                for (; uiUidIndex < yUpperRange; ++uiUidIndex)
                {
                    if (uint.MaxValue == aKnitRowIndexUidLut[uiUidIndex])
                    {
                        continue;
                    }

                    var iRow = srcState.GetRowByUid(aKnitRowIndexUidLut[uiUidIndex]);
                    // Rows are read from the state by Uid and must exist there; the first one with
                    // IsKnitRow ends the scan.
                    if (iRow.IsKnitRow)
                    {
                        return iRow.RowId;
                    }
                }

                return uint.MaxValue;
            }
            else
            {
                if (rowUid == uiNext.RowId)
                {
                    uiUidIndex--;
                }

                for (; yLowerRange <= uiUidIndex; --uiUidIndex)
                {
                    if (uint.MaxValue == aKnitRowIndexUidLut[uiUidIndex])
                    {
                        continue;
                    }

                    var iRow = srcState.GetRowByUid(aKnitRowIndexUidLut[uiUidIndex]);
                    if (iRow.IsKnitRow)
                    {
                        return iRow.RowId;
                    }
                }

                return uint.MaxValue;
            }
        }

        /// <summary>
        /// Number of visual rows: the last row's visual row number at Init, plus one.
        /// </summary>
        public int GetVisualRowSize()
        {
            return ySizeVisualRows;
        }

        /// <summary>
        /// Row count of the state at Init, not the size of the cached band.
        /// </summary>
        public int GetCacheRowSize()
        {
            return ySizeOrg;
        }

        /// <summary>
        /// Current needle width, including needles added by InsertColumn.
        /// </summary>
        public int GetCacheNeedleSize()
        {
            return nNeedleCount;
        }

        #region additional Get properties

        /// <summary>
        /// CA key of a visual row as read in Init; Key16.Empty for uint.MaxValue or rows beyond the
        /// table.
        /// </summary>
        public Key16 GetCAFromRow(uint visualRow)
        {
            if (uint.MaxValue == visualRow || visualRow >= ySizeVisualRows)
            {
                return Key16.Empty;
            }

            return aCaRowLut[visualRow];
        }

        /// <summary>
        /// MA counterpart of GetCAFromRow, with the same bounds and the same data from Init.
        /// </summary>
        public Key16 GetMAFromRow(uint visualRow)
        {
            if (uint.MaxValue == visualRow || visualRow >= ySizeVisualRows)
            {
                return Key16.Empty;
            }

            return aMaRowLut[visualRow];
        }
        
        /// <summary>
        /// Layer of one needle, from the cached aLayers. An unmapped row is replaced by the next
        /// mapped row of its visual row, or NoLayer when there is none. needle is not
        /// range-checked, and the row index must lie in the cached band.
        /// </summary>
        public KwLayer GetKwLayer(IRowData row, int needle)
        {
            IRowData src = row;
            if (!IsRowUidValid(src.RowId))
            {
                src = GetNextValidRowUidInLut(src.RowId, true);
                if (src == null)
                {
                    return NoLayer;
                }
            }

            var uiRow = aUidKnitRowIndexLut[src.RowId];

            return aLayers[uiRow][needle];
        }

        // reads COs
        public KwLayer GetKwColLayer(int needle)
        {
            // Needles outside [0, nNeedleCount) report L0. Inside that range, the value comes from
            // aKwCoLayers as CreateArrays built it.
            if (needle < 0 || needle >= nNeedleCount)
            {
                return KwLayer.L0;
            }

            return aKwCoLayers[needle];
        }

        #endregion

        #region Updates

        /// <summary>
        /// Rereads the needle data of every row index from the state's current row at that index;
        /// ReadNeedleDatas skips indices outside the cached band. The Uid, visual row, row layer
        /// and MA/CA tables stay as Init built them, so rows added or removed since then are not
        /// reflected.
        /// </summary>
        public void UpdateNeedleDatas()
        {
            for (var row = 0; row < ySizeOrg; row++)
            {
                var iRowData = srcState.GetRowByIndex(row);
                ReadNeedleDatas(row, iRowData);
            }
        }

        public void UpdateNeedleDataAndRowLayer(IRowData row)
        {
            if (null == row)
            {
                return;
            }

            if (!IsRowUidValid(row.RowId))
            {
                return;
            }

            // The row index comes from the table built in Init, and only rows inside the cached
            // band are refreshed.
            var rowEnd = (int)aUidKnitRowIndexLut[row.RowId];


            if (yLowerRange <= rowEnd && rowEnd < yUpperRange)
            {
                ReadNeedleDatas(rowEnd, row);

                // Same fallback as in Init: NoLayer when the row has no KwLayer control data.
                aRowLayers[rowEnd] = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer 
                                     ?? NoLayer;
            }
        }

        #endregion

        #region Extended Flag Analysis functions

        /// <summary>
        /// True when any ShapeMask, DockMask or GoreInside bit is set. Because DockMask equals
        /// ShapeBorderLeft | ShapeBorderRight, this is IsShapeBorderFlagOut plus the ShapeMask
        /// test.
        /// </summary>
        public static bool IsShapeBorderFlag(FormFlags formFlags)
        {
            return ((int)formFlags & (int)ShapeMask) != 0 ||
                   ((int)formFlags & (int)DockMask) != 0 ||
                   ((int)formFlags & (int)GoreInside) != 0;
        }

        /// <summary>
        /// Tests the ShapeMask bits only; the searches use this as their knit-through test,
        /// separate from the border-out bits.
        /// </summary>
        public static bool IsShapeBorderFlagKnitThrough(FormFlags formFlags)
        {
            return ((int)formFlags & (int)ShapeMask) != 0;
        }

        /// <summary>
        /// True when either border bit, left or right, is set.
        /// </summary>
        public static bool IsShapeBorderFlagDocking(FormFlags formFlags)
        {
            return ((int)formFlags & (int)DockMask) != 0;
        }

        public static bool IsShapeBorderFlagDockingRight(FormFlags formFlags)
        {
            return ((int)formFlags & (int)ShapeBorderRight) != 0;
        }

        public static bool IsShapeBorderFlagDockingLeft(FormFlags formFlags)
        {
            return ((int)formFlags & (int)ShapeBorderLeft) != 0;
        }

        public static bool IsShapeBorderFlagGore(FormFlags formFlags)
        {
            return ((int)formFlags & (int)GoreInside) != 0;
        }
        /// <summary>
        /// True for a left border, right border or GoreInside bit. Inside-form tests that honour
        /// flags treat a needle with any of these as outside.
        /// </summary>
        public static bool IsShapeBorderFlagOut(FormFlags formFlags)
        {
            return
                ((int)formFlags & (int)ShapeBorderLeft) != 0 ||
                ((int)formFlags & (int)ShapeBorderRight) != 0 ||
                ((int)formFlags & (int)GoreInside) != 0;
        }
        
        #endregion

        #region private methods

        /// <summary>
        /// Turns a start row into a row index bound for the searches. Going up, the bound is
        /// exclusive, normally one past the last row index of the target visual row; going down it
        /// is one below the first row index of the target visual row. With LimitToActualVisualRow
        /// the target is the start row's own visual row; otherwise it is first moved along the CA
        /// keys. An unmapped start row is replaced by the next mapped row of its visual row;
        /// without one, the bound is the row count going up or 0 going down.
        /// </summary>
        private uint GetSearchRowBorder(uint uidRow, ExpandFlags presettingFlags, bool isUp, uint maxVisualRow,
            KwLayer layer = NoLayer)
        {
            var k16Empty = Key16.Empty.Key;
            uint searchRow;
            var tmpUidRow = uidRow;

            if (!IsRowUidValid(tmpUidRow))
            {
                var rowNext = GetNextValidRowUidInLut(tmpUidRow, isUp);
                if (rowNext == null)
                {
                    if (isUp)
                    {
                        return (uint)aKnitRowIndexUidLut.Length;
                    }

                    return 0;
                }

                tmpUidRow = rowNext.RowId;
            }

            // Visual row of the start row, or of its replacement; the branches below move it
            // before it is turned into a row index.
            var tmpVisualRow = aKnitRowIndexVRowLut[aUidKnitRowIndexLut[tmpUidRow]];

            var hasLayerPresetting = false /* other version: (presettingFlags &
                                      (ExpandFlags.PresetLayerFront | ExpandFlags.PresetLayerRear)) != 0 */;
            var restrictToVisualRow = (presettingFlags & ExpandFlags.LimitToActualVisualRow) != 0;

            if (isUp)
            {
                if (hasLayerPresetting && !restrictToVisualRow)
                {
                    var caAtRow = GetCAFromRow(tmpVisualRow);
                    tmpVisualRow++;
                    for (; tmpVisualRow <= maxVisualRow; tmpVisualRow++)
                    {
                        var caTmp = GetCAFromRow(tmpVisualRow);
                        if (k16Empty == caTmp.Key || caAtRow.Key != caTmp.Key)
                        {
                            break;
                        }
                    }
                }
                else if (!restrictToVisualRow)
                {
                    // special handling for cyclinder color change step down 
                    var isCyclinderCaStepDownDetection = false;
                    var cylinderCaLastRowCounter = -1;

                    // Walks upward from the start's visual row. A start with an empty CA key stops
                    // at once. Otherwise the counter reaches -1 only after three steps, so the
                    // walk advances at least three visual rows, then stops at the first empty CA
                    // key or past maxVisualRow. Example: from 10, with keys on 10, 11 and 13 and
                    // none on 12 and 14, it moves through 10 to 13 and stops at 14.
                    while (tmpVisualRow <= maxVisualRow)
                    {
                        var caTmp = GetCAFromRow(tmpVisualRow);
                        if (k16Empty == caTmp.Key && cylinderCaLastRowCounter < 0)
                        {
                            break;
                        }

                        if (!isCyclinderCaStepDownDetection)
                        {
                            isCyclinderCaStepDownDetection = true;
                            cylinderCaLastRowCounter = 2;
                        }

                        tmpVisualRow++;
                        cylinderCaLastRowCounter--;
                    }
                }

                uint nextVis;
                IRowData rowData;
                // Past the state's last visual row, the bound is the row count.
                if ((long)tmpVisualRow > srcState.NrOfVisualRows)
                {
                    nextVis = (uint)aKnitRowIndexUidLut.Length;
                }
                else
                {
                    var searchVisualRow = tmpVisualRow;
                    var searchList = new List<uint>();

                    // BinarySearch may land on any row of the visual row, so the code steps back
                    // to the first one; this relies on aKnitRowIndexVRowLut ascending.
                    var indexToSearchInKnittingRows = Array.BinarySearch(aKnitRowIndexVRowLut, searchVisualRow);
                    if (0 <= indexToSearchInKnittingRows)
                    {
                        while (0 < indexToSearchInKnittingRows && aKnitRowIndexVRowLut[indexToSearchInKnittingRows - 1] == searchVisualRow)
                        {
                            indexToSearchInKnittingRows--;
                        }

                        // In Kw mode with a layer filter, the start moves forward to the first row
                        // index whose row layer matches or is NoLayer, and the target visual row
                        // becomes that row's.
                        if (isKwMode && NoLayer != layer)
                        {
                            for (var i = indexToSearchInKnittingRows; i < aKnitRowIndexUidLut.Length; i++)
                            {
                                if (aRowLayers[i] == layer || NoLayer == aRowLayers[i])
                                {
                                    searchVisualRow = aKnitRowIndexVRowLut[i];
                                    indexToSearchInKnittingRows = i;
                                    break;
                                }
                            }
                        }

                        // Collects the Uids of the consecutive rows of the target visual row, and
                        // the bound becomes one past the last one. Rows 7, 8 and 9 in the target
                        // visual row give 10.
                        for (var i = indexToSearchInKnittingRows; i < aKnitRowIndexUidLut.Length; i++)
                        {
                            if (aKnitRowIndexVRowLut[i] != searchVisualRow)
                            {
                                break;
                            }

                            var tmpUid = aKnitRowIndexUidLut[i];
                            if (uint.MaxValue != aUidKnitRowIndexLut[tmpUid])
                            {
                                searchList.Add(tmpUid);
                            }
                        }
                    }

                    if (searchList.Any())
                    {
                        nextVis = aUidKnitRowIndexLut[searchList.Last()];
                        // search next Uid
                        nextVis++;
                    }
                    else
                    {
                        // If the target visual row has no rows, the next visual rows are tried
                        // until one has a mapped row or maxVisualRow is reached. That row's first
                        // index, adjusted for the layer in Kw mode, becomes the bound.
                        tmpVisualRow++;
                        while ((rowData = GetFirstValidRowUidInLut(tmpVisualRow)) == null)
                        {
                            tmpVisualRow++;
                            if (maxVisualRow <= tmpVisualRow)
                            {
                                break;
                            }
                        }

                        if (null == rowData)
                        {
                            nextVis = (uint)aKnitRowIndexUidLut.Length;
                        }
                        else
                        {
                            var rowId = rowData.RowId;
                            if (isKwMode && NoLayer != layer)
                            {
                                for (var i = (int)aUidKnitRowIndexLut[rowId]; i < aKnitRowIndexUidLut.Length; i++)
                                {
                                    if (aRowLayers[i] == layer || NoLayer == aRowLayers[i])
                                    {
                                        rowId = aKnitRowIndexUidLut[i];
                                        break;
                                    }
                                }

                                if (IsRowUidValid(rowId))
                                {
                                    nextVis = aUidKnitRowIndexLut[rowId];
                                }
                                else
                                {
                                    nextVis = (uint)aKnitRowIndexUidLut.Length;
                                }
                            }
                            else
                            {
                                nextVis = aUidKnitRowIndexLut[rowId];
                            }
                        }
                    }
                }

                searchRow = nextVis;

                return searchRow;
            }
            else
            {
                if (hasLayerPresetting && !restrictToVisualRow)
                {
                    var olCA = GetCAFromRow(tmpVisualRow);
                    if (0 < tmpVisualRow)
                    {
                        tmpVisualRow--;
                    }

                    for (; tmpVisualRow > 0; tmpVisualRow--)
                    {
                        var caTmp = GetCAFromRow(tmpVisualRow);
                        if (k16Empty == caTmp.Key || olCA.Key != caTmp.Key)
                        {
                            break;
                        }
                    }

                    var caLast = GetCAFromRow(tmpVisualRow);
                    if (tmpVisualRow == 0 && olCA.Key == caLast.Key)
                    {
                        return 0;
                    }
                }
                else
                {
                    if (!restrictToVisualRow)
                    {
                        // Walks down from the start's visual row by at most two visual rows,
                        // stopping early at an empty CA key. From 10, with keys on 10 and 9 it
                        // stops at 8, while an empty key on 9 stops it at 9. Reaching visual row 0
                        // returns 0.
                        var cylinderCaLastRowCounter = 1;
                        while (0 < tmpVisualRow)
                        {
                            var caTmp = GetCAFromRow(tmpVisualRow);
                            if (k16Empty == caTmp.Key || cylinderCaLastRowCounter < 0)
                            {
                                break;
                            }

                            tmpVisualRow--;
                            cylinderCaLastRowCounter--;
                        }
                    }

                    if (0 == tmpVisualRow)
                    {
                        return 0;
                    }
                }

                // first find the proper existing visual row
                var tmpVis = tmpVisualRow;
                // Scans linearly for the mapped rows of the target visual row. The bound is the
                // first one's row index minus one, not below 0; rows 7, 8 and 9 give 6.
                var tmpVisList = Enumerable
                    .Select(
                        Enumerable.Where(
                            Enumerable.Select<uint, int>(aKnitRowIndexVRowLut, (s, n) => s == tmpVis ? n : -1),
                            i => i >= 0), n => aKnitRowIndexUidLut[n]).Where(i => uint.MaxValue != aUidKnitRowIndexLut[i])
                    .ToArray();

                if (tmpVisList.Any())
                {
                    searchRow = aUidKnitRowIndexLut[tmpVisList[0]];
                    if (0 < searchRow)
                    {
                        searchRow--;
                    }
                }
                else
                {
                    // expensive search
                    IRowData rowData = null;
                    // If the target visual row has no rows, lower visual rows are tried down to 0.
                    // The first mapped row found gives its index minus one; if none is found, the
                    // bound is 0.
                    if (0 < tmpVisualRow)
                    {
                        tmpVisualRow--;
                    }

                    while ((rowData = GetFirstValidRowUidInLut(tmpVisualRow)) == null)
                    {
                        if (0 == tmpVisualRow)
                        {
                            break;
                        }

                        tmpVisualRow--;
                    }

                    if (null == rowData)
                    {
                        searchRow = 0;
                    }
                    else
                    {
                        searchRow = aUidKnitRowIndexLut[rowData.RowId];
                        if (0 < searchRow)
                        {
                            searchRow--;
                        }
                    }
                }

                return searchRow;
            }
        }

        /// <summary>
        /// Retrieves the UID from the next row from current row in knitting direction found with needle range from left to right
        /// </summary>
        /// <param name="rowUid"></param>
        /// <param name="nx"></param>
        /// <param name="layer"></param>
        /// <param name="nWidth"></param>
        /// <param name="bUp"></param>
        /// <param name="isLeftToRight"></param>
        /// <param name="bStartFromRowUid">if true, 1 need has to match</param>
        /// <param name="bSearchColor">if true , if no Dc is needed, then a jump is performed, otherwise always in nWidth  </param>
        /// <param name="isVisualRowBased"></param>
        /// <returns>uint.MaxValue if nothing was found</returns>
        /// <remarks></remarks>
        private uint GetNextRowUidSameLayerInternal(uint rowUid, int nx, int nWidth, KwLayer layer,
            bool bUp, bool isLeftToRight, bool bStartFromRowUid = false, bool bSearchColor = true,
            bool isVisualRowBased = false)
        {
            // Finds the next row in the bUp direction that has a qualifying needle near nx and
            // returns its Uid, or uint.MaxValue if there is none. It first fixes a start row
            // index, skips that row unless bStartFromRowUid says to include it, then walks the
            // cached band. A needle qualifies when it is colored (only checked if bSearchColor)
            // and, under a layer filter, lies on that layer. An nWidth of 0 or an nx outside the
            // needle range fails at once.
            int nex, nex1, nex2;
            IRowData par;
            int curVis, nextVis;
            uint uiNext = rowUid;

            // These stay true when the start row is the row the search began from, so that row is
            // skipped. They turn false when the start row was found beyond rowUid in the search
            // direction and must be tested itself.
            var rightRowFound = true;
            var leftRowFound = true;

            if (nx < 0 || nNeedleCount <= nx || 0 == nWidth)
            {
                return uint.MaxValue;
            }

            var nWidthAbs = Math.Abs(nWidth);

            int curRow;

            // if rows are not valid try the next one 
            if (!IsRowUidValid(rowUid))
            {
                // For an unmapped rowUid, the row object must exist in the state. The mapped row
                // that GetNextValidRowUidInLut finds in its visual row becomes the start. If there
                // is none, visual rows are scanned from the row's own, upward for bUp and downward
                // otherwise, until one has a mapped row.
                var row = srcState.GetRowByUid(rowUid);
                if (null == row)
                {
                    return uint.MaxValue;
                }

                curVis = row.VisualRowNumber;
                if (isVisualRowBased)
                {
                    curVis = bUp
                        ? 1
                        : -1;
                }

                // The last row's visual row number; it bounds the upward scan.
                nextVis = srcState.Rows.LastOrDefault()?.VisualRowNumber ?? curVis;
                if (bUp)
                {
                    uiNext = GetNextValidRowUidInLut(rowUid, false)?.RowId ?? uint.MaxValue;
                    if (uint.MaxValue == uiNext)
                    {
                        do
                        {
                            if ((par = GetFirstValidRowUidInLut((uint)curVis)) != null)
                            {
                                break;
                            }

                            curVis++;
                            if (nextVis < curVis)
                            {
                                return uint.MaxValue;
                            }
                        } while (true);

                        uiNext = par.RowId;
                        // A replacement row lying above rowUid in row order is itself a candidate,
                        // so rightRowFound turns false and the row is not skipped.
                        if (srcState.GetRowByUid(uiNext).RowIndex > srcState.GetRowByUid(rowUid).RowIndex)
                        {
                            rightRowFound = false;
                        }
                    }
                }
                else
                {
                    uiNext = GetNextValidRowUidInLut(rowUid, false)?.RowId ?? uint.MaxValue;
                    if (uint.MaxValue == uiNext)
                    {
                        do
                        {
                            if ((par = GetFirstValidRowUidInLut((uint)curVis)) != null)
                            {
                                break;
                            }

                            curVis--;
                            if (curVis < 0)
                            {
                                return uint.MaxValue;
                            }
                        } while (true);

                        uiNext = par.RowId;
                        // A replacement row lying below rowUid is itself a candidate for the
                        // downward walk, so leftRowFound turns false.
                        if (srcState.GetRowByUid(uiNext).RowIndex < srcState.GetRowByUid(rowUid).RowIndex)
                        {
                            leftRowFound = false;
                        }
                    }
                }
            } // FirstUidRow KnittingRow
            else if (isVisualRowBased)
            {
                // For a mapped rowUid with isVisualRowBased set, the start jumps to the first
                // mapped row of the adjacent visual row in the bUp direction. If that visual row
                // has none, lower visual rows are tried down to 0. rightRowFound is cleared so an
                // upward search tests that row itself.
                var rowUidIndex = aUidKnitRowIndexLut[rowUid];
                if (yUpperRange <= rowUidIndex)
                {
                    return uint.MaxValue;
                }

                curVis = (int)aKnitRowIndexVRowLut[rowUidIndex];
                var x = bUp
                    ? 1
                    : -1;
                curVis += x;
                while ((par = GetFirstValidRowUidInLut((uint)curVis)) == null)
                {
                    curVis--;
                    if (curVis < 0)
                    {
                        return uint.MaxValue;
                    }
                }

                uiNext = par.RowId;
                rightRowFound = false;
            }

            // Start index of the walk; uiNext is a mapped Uid on every path that reaches this
            // line.
            curRow = (int)aUidKnitRowIndexLut[uiNext];

            if (bUp)
            {
                // The start row is skipped unless it is to be tested.
                if (!bStartFromRowUid && rightRowFound)
                {
                    curRow++;
                }

                // Upward walk over the band from curRow. Nothing here guards against rows below
                // yLowerRange, so the start must lie inside the band.
                for (; curRow < yUpperRange; ++curRow)
                {
                    var uiCurRow1 = aKnitRowIndexUidLut[curRow];

                    nex = nx;
                    // Positive width scans needles [nx, nx + nWidth) left to right, or (nx -
                    // nWidth, nx] right to left. Without bSearchColor the first needle of the span
                    // already qualifies, so the next row in the band is returned, layer
                    // permitting.
                    if (0 < nWidth)
                    {
                        if (isLeftToRight)
                        {
                            for (; nex < nx + nWidthAbs && nex < nNeedleCount; ++nex)
                            {
                                if (bSearchColor && 0 == aColorFront[curRow][nex].Key 
                                                 && 0 == aColorRear[curRow][nex].Key) 
                                {
                                    continue;
                                }

                                if (NoLayer == layer)
                                {
                                    return uiCurRow1;
                                }
                                
                                if (aLayers[curRow][nex] == layer)
                                {
                                    return uiCurRow1;
                                }
                            } // for
                        }
                        else
                        {
                            for (; 0 <= nex && nex > (nx - nWidthAbs); --nex)
                            {
                                if (bSearchColor && 0 == aColorFront[curRow][nex].Key 
                                                 && 0 == aColorRear[curRow][nex].Key) 
                                {
                                    continue;
                                }

                                if (NoLayer == layer)
                                {
                                    return uiCurRow1;
                                }
                                
                                if (aLayers[curRow][nex] == layer)
                                {
                                    return uiCurRow1;
                                }
                            } // for
                        }
                    }
                    else
                    {
                        // Negative width: the first loop moves two cursors outward from nx to the
                        // nearest inside-form needle, checking the right one first, and nex, nex1
                        // and nex2 all land on it once it is found. The second loop widens around
                        // that centre by up to |nWidth| - 1 needles on each side. Each cursor
                        // advances only while its needle is inside the form, and the row is
                        // returned at the first inside needle that is colored (when bSearchColor)
                        // and on the layer.
                        nex1 = nx;
                        nex2 = nx;

                        for (; 0 <= nex1 && nex < nNeedleCount;)
                        {
                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex])
                            {
                                nex1 = nex;
                                nex2 = nex;
                                break;
                            }

                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex1])
                            {
                                nex = nex1;
                                nex2 = nex1;
                                break;
                            }

                            if (nex < nNeedleCount - 1)
                            {
                                nex++;
                            }

                            if (0 < nex1)
                            {
                                nex1--;
                            }

                            if (nex1 == 0 && nex == nNeedleCount - 1)
                            {
                                break;
                            }
                        } // for

                        for (; 0 <= nex1 && nex2 + nWidth < nex1 && nex < nex2 - nWidth && nex < nNeedleCount;)
                        {
                            if (!bSearchColor || 0 != aColorFront[curRow][nex].Key 
                                || 0 != aColorRear[curRow][nex].Key)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[curRow][nex])
                                {
                                    if (NoLayer == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                    else if (aLayers[curRow][nex] == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                }
                            }

                            if (!bSearchColor || 0 != aColorFront[curRow][nex1].Key 
                                || 0 != aColorRear[curRow][nex1].Key)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[curRow][nex1])
                                {
                                    if (NoLayer == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                    else if (aLayers[curRow][nex1] == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                }
                            }

                            if (NeedleActionId.OutsideForm == aNaFront[curRow][nex] &&
                                NeedleActionId.OutsideForm == aNaFront[curRow][nex1])
                            {
                                break;
                            }

                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex])
                            {
                                nex++;
                            }

                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex1])
                            {
                                nex1--;
                            }
                        } // for
                    }
                } // for

                return uint.MaxValue;
            }
            else
            {
                // Downward mirror: the start row is skipped unless it is included, and a start
                // below yLowerRange fails at once.
                if (!bStartFromRowUid && leftRowFound)
                {
                    curRow--;
                }

                if (curRow < yLowerRange)
                {
                    return uint.MaxValue;
                }

                // Walks down to yLowerRange inclusive, applying the same needle tests as the
                // upward walk.
                for (; curRow >= yLowerRange; --curRow)
                {
                    var uiCurRow1 = aKnitRowIndexUidLut[curRow];

                    nex = nx;
                    if (0 < nWidth)
                    {
                        if (isLeftToRight)
                        {
                            for (; nex < nx + nWidthAbs && nex < nNeedleCount; ++nex)
                            {
                                if (bSearchColor && 0 == aColorFront[curRow][nex].Key 
                                                 && 0 == aColorRear[curRow][nex].Key) 
                                {
                                    continue;
                                }

                                if (NoLayer == layer)
                                {
                                    return uiCurRow1;
                                }
                                
                                if (aLayers[curRow][nex] == layer)
                                {
                                    return uiCurRow1;
                                }
                            } // for
                        }
                        else
                        {
                            for (; 0 <= nex && nex > (nx - nWidthAbs); --nex)
                            {
                                if (bSearchColor && 0 == aColorFront[curRow][nex].Key 
                                                 && 0 == aColorRear[curRow][nex].Key) 
                                {
                                    continue;
                                }

                                if (NoLayer == layer)
                                {
                                    return uiCurRow1;
                                }
                                
                                if (aLayers[curRow][nex] == layer) 
                                {
                                    return uiCurRow1;
                                }
                            } // for
                        }
                    }
                    else
                    {
                        nex1 = nx;
                        nex2 = nx;

                        for (; 0 <= nex1 && nex < nNeedleCount;)
                        {
                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex])
                            {
                                nex1 = nex;
                                nex2 = nex;
                                break;
                            }

                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex1])
                            {
                                nex = nex1;
                                nex2 = nex1;
                                break;
                            }

                            if (nex < nNeedleCount - 1)
                            {
                                nex++;
                            }

                            if (0 < nex1)
                            {
                                nex1--;
                            }

                            if (nex1 == 0 && nex == nNeedleCount - 1)
                            {
                                break;
                            }
                        } // for

                        for (; 0 <= nex1 && nex2 + nWidth < nex1 && nex < nex2 - nWidth && nex < nNeedleCount;)
                        {
                            if (!bSearchColor || 0 != aColorFront[curRow][nex].Key 
                                || 0 != aColorRear[curRow][nex].Key)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[curRow][nex])
                                {
                                    if (NoLayer == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                    else if (aLayers[curRow][nex] == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                }
                            }

                            if (!bSearchColor || 0 != aColorFront[curRow][nex1].Key 
                                || 0 != aColorRear[curRow][nex1].Key)
                            {
                                if (NeedleActionId.OutsideForm != aNaFront[curRow][nex1])
                                {
                                    if (NoLayer == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                    else if (aLayers[curRow][nex1] == layer)
                                    {
                                        return uiCurRow1;
                                    }
                                }
                            }

                            if (NeedleActionId.OutsideForm == aNaFront[curRow][nex] &&
                                NeedleActionId.OutsideForm == aNaFront[curRow][nex1])
                            {
                                break;
                            }

                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex])
                            {
                                nex++;
                            }

                            if (NeedleActionId.OutsideForm != aNaFront[curRow][nex1])
                            {
                                nex1--;
                            }
                        } // for
                    }
                }
            }

            return uint.MaxValue;
        }

        /// <summary>
        /// return list of IRowData which have the visualRow
        /// </summary>
        /// <param name="visualRow"></param>
        /// <returns></returns>

        private List<IRowData> GetTechnicRowsInState(uint visualRow)
        {
            // Lists the technic rows of a visual row through the row service. The binary search
            // over aKnitRowIndexVRowLut finds a cached row of that visual row and steps back to
            // the first one. The first of these rows that the state still knows is passed to
            // GetVisRowRange. Without such a row, the service is asked by visual row number
            // instead. The method returns null only when the service returns null.
            List<IRowData> retList = null;

            var indexToSearchInKnittingRows = Array.BinarySearch(aKnitRowIndexVRowLut, visualRow);
            if (0 <= indexToSearchInKnittingRows)
            {
                while (0 < indexToSearchInKnittingRows
                       && aKnitRowIndexVRowLut[indexToSearchInKnittingRows - 1] == visualRow)
                {
                    indexToSearchInKnittingRows--;
                }

                for (var i = indexToSearchInKnittingRows; i < aKnitRowIndexUidLut.Length; i++)
                {
                    if (aKnitRowIndexVRowLut[i] != visualRow)
                    {
                        break;
                    }

                    var iRow = srcState.GetRowByUid(aKnitRowIndexUidLut[i]);
                    if (null != iRow)
                    {
                        // The cast requires the service to return a List<IRowData> at runtime; any
                        // other enumerable throws InvalidCastException. The list returned is the
                        // service's own object, and GetLastValidRowUidInLut reverses it.
                        retList = (List<IRowData>)ik.GetVisRowRange(srcState, iRow.RowId, RowDataType.TechnicRowType, out _);
                        break;
                    }
                }
            }

            return retList ?? ik.GetVisRowRange(srcState, (int)visualRow, RowDataType.TechnicRowType, out _)
                ?.ToList();
        }

        private void Init(int lowerRowIndex, int upperRowIndex)
        {
            // Builds every table from the state. The band is clamped to [0, row count] and swapped
            // when reversed. With 50 rows, Init(-3, 61) caches [0, 50). A constructor call for
            // rows 30 down to 10 arrives here as (30, 11) and caches [11, 30).
            ySizeOrg = srcState.NrOfRows;
            nNeedleCount = srcState.NrOfNeedles;

            yLowerRange = 0 <= lowerRowIndex ? lowerRowIndex : 0;
            yUpperRange = upperRowIndex < ySizeOrg ? upperRowIndex : ySizeOrg;
            if (yLowerRange > yUpperRange)
            {
                var tmp = yLowerRange;
                yLowerRange = yUpperRange;
                yUpperRange = tmp;
            }

            // Tables keyed by row index get one slot for each row of the state, whatever the band.
            nKnitRowUidLutSize = (uint)this.srcState.NrOfRows;
            aKnitRowIndexUidLut = new uint[nKnitRowUidLutSize];
            aKnitRowIndexIUidLut = new IRowData[nKnitRowUidLutSize];

            var uiUidRowMax = 0u;
            aKnitRowIndexVRowLut = new uint[nKnitRowUidLutSize];
            aRowLayers = new KwLayer[nKnitRowUidLutSize];

            // CreateArrays needs the band and nNeedleCount set above, and it must run before
            // ReadNeedleDatas fills the arrays.
            CreateArrays();

            // With no rows, the visual row count falls back to ySizeOrg, which is 0, so the MA and
            // CA tables still get one slot.
            ySizeVisualRows = srcState.Rows.LastOrDefault()?.VisualRowNumber ?? ySizeOrg;
            ySizeVisualRows++;

            aMaRowLut = new Key16[ySizeVisualRows];
            aCaRowLut = new Key16[ySizeVisualRows];

            // Every row, whether inside the band or not, enters the row index tables, the visual
            // row table and aRowLayers; only band rows get needle data.
            for (var ny = 0; ny < ySizeOrg; ny++)
            {
                var iRowData = srcState.GetRowByIndex(ny);

                // uiUidRowMax tracks the highest Uid so that aUidKnitRowIndexLut can be sized
                // afterwards.
                if (uiUidRowMax < iRowData.RowId)
                {
                    uiUidRowMax = iRowData.RowId;
                }

                aKnitRowIndexUidLut[ny] = iRowData.RowId;
                aKnitRowIndexIUidLut[ny] = iRowData;

                ReadNeedleDatas(ny, iRowData);

                var visualRowNumber = iRowData.VisualRowNumber;
                // Visual rows outside the MA/CA tables are ignored. A later row of the same visual
                // row overwrites the keys of an earlier one.
                if (0 <= visualRowNumber && visualRowNumber < ySizeVisualRows)
                {
                    var ma = iRowData.GetOrDefault<IControlDataMa>(ControlDataKind.MA);
                    aMaRowLut[visualRowNumber] = ma?.Key ?? Key16.Empty;

                    var ca = iRowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                    aCaRowLut[visualRowNumber] = ca?.Key ?? Key16.Empty;
                }

                aKnitRowIndexVRowLut[ny] = (uint)visualRowNumber;
                aRowLayers[ny] = iRowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer
                                 ?? NoLayer;
            }

            // aUidKnitRowIndexLut gets one slot more than the highest Uid, all set to
            // uint.MaxValue, and then each Uid's slot receives its row index. Uids 4, 0 and 7 in
            // row order give eight slots, with 4 → 0, 0 → 1, 7 → 2 and the rest uint.MaxValue.
            uiUidRowMax++;
            nUidKnitRowLutSize = uiUidRowMax;
            aUidKnitRowIndexLut = new uint[nUidKnitRowLutSize];
            for (var i = 0; i < aUidKnitRowIndexLut.Length; i++)
            {
                aUidKnitRowIndexLut[i] = uint.MaxValue;
            }

            var idx = 0u;
            aKnitRowIndexUidLut.ForEach(i => aUidKnitRowIndexLut[i] = idx++);

            // fetch CA information
            foreach (var ca in srcState.PatternProject.ColorArrangementCollection.ColorArrangements)
            {
                // Each arrangement with a non-zero key contributes its visual row count once; the
                // first one per key wins.
                if (0 != ca.Key.Key
                    && !dictCa.ContainsKey(ca.Key.Key))
                {
                    dictCa.Add(ca.Key.Key, (uint)ca.StateData.NrOfVisualRows);
                }
            }
        }

        private void ReadNeedleDatas(int ny, IRowData iRowData)
        {
            // Copies the first nNeedleCount entries of each needle data buffer of the row into row
            // ny of the cached arrays, only for rows inside the band. Array.Copy throws
            // ArgumentException when a buffer holds fewer than nNeedleCount entries.
            if (yLowerRange <= ny && ny < yUpperRange)
            {
                iRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                    .TryGetInternalBuffer(out var anColorFront);
                Array.Copy(anColorFront, 0, aColorFront[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                    .TryGetInternalBuffer(out var anColorRear);
                Array.Copy(anColorRear, 0, aColorRear[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
                    .TryGetInternalBuffer(out var anShape);
                Array.Copy(anShape, 0, aShape[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1)
                    .TryGetInternalBuffer(out var anShapeL1);
                Array.Copy(anShapeL1, 0, aShapeL1[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
                    .TryGetInternalBuffer(out var anShapeFlag);
                Array.Copy(anShapeFlag, 0, aShapeFlag[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                    .TryGetInternalBuffer(out var anKeKeys);
                Array.Copy(anKeKeys, 0, aKeKeys[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags)
                    .TryGetInternalBuffer(out var anEpFlags);
                Array.Copy(anEpFlags, 0, aEpFlags[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                    .TryGetInternalBuffer(out var anNaFront);
                Array.Copy(anNaFront, 0, aNaFront[ny], 0, nNeedleCount);

                iRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                    .TryGetInternalBuffer(out var anNaRear);
                Array.Copy(anNaRear, 0, aNaRear[ny], 0, nNeedleCount);

                // Without per-needle row layers, every needle takes the row's KwLayer control
                // value or default(KwLayer), not NoLayer as aRowLayers uses.
                if (iRowData.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).IsDefault)
                {
                    var tmp = iRowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default;
                    for (var nex = 0; nex < nNeedleCount; nex++)
                    {
                        aLayers[ny][nex] = tmp;
                    }
                }
                else
                {
                    iRowData.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer)
                        .TryGetInternalBuffer(out var anLayer);
                    for (var nex = 0; nex < nNeedleCount; nex++)
                    {
                        aLayers[ny][nex] = anLayer[nex];
                    }
                }
            }
        }

        private void CreateArrays()
        {
            // Allocates outer arrays for all ySizeOrg rows but inner needle arrays only for the
            // band, so rows outside it stay null. Init and InsertColumn both call this, and it
            // also rebuilds aKwCoLayers.
            aColorFront = new Key16[ySizeOrg][];
            aColorRear = new Key16[ySizeOrg][];
            aShape = new KeKey16[ySizeOrg][];
            aShapeL1 = new KeKey16[ySizeOrg][];
            aShapeFlag = new FormFlags[ySizeOrg][];
            aKeKeys = new KeKey16[ySizeOrg][];
            aEpFlags = new ExpandFlags[ySizeOrg][];
            aNaFront = new NeedleActionId[ySizeOrg][];
            aNaRear = new NeedleActionId[ySizeOrg][];
            aLayers = new KwLayer[ySizeOrg][];

            for (var row = yLowerRange; row < yUpperRange; row++)
            {
                aColorFront[row] = new Key16[nNeedleCount];
                aColorRear[row] = new Key16[nNeedleCount];
                aShape[row] = new KeKey16[nNeedleCount];
                aShapeL1[row] = new KeKey16[nNeedleCount];
                aShapeFlag[row] = new FormFlags[nNeedleCount];
                aKeKeys[row] = new KeKey16[nNeedleCount];
                aEpFlags[row] = new ExpandFlags[nNeedleCount];
                aNaFront[row] = new NeedleActionId[nNeedleCount];
                aNaRear[row] = new NeedleActionId[nNeedleCount];
                aLayers[row] = new KwLayer[nNeedleCount];
            }

            aKwCoLayers = new KwLayer[nNeedleCount];
            for (var x = 0; x < nNeedleCount; x++)
            {
                aKwCoLayers[x] = 0;
            }

            // Only columns marked L1 are recorded, and their ColumnIndex must be below
            // nNeedleCount.
            foreach (var column in srcState.Columns)
            {
                var layerCurCol = column?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer)
                    ?.KnittingLayer;
                if (layerCurCol == KwLayer.L1)
                {
                    aKwCoLayers[column.ColumnIndex] = KwLayer.L1;
                }
            }
        }
        #endregion
    }
}
