/*
 * Builds a per-tile, per-visual-row layout of a knitting module's state data. For each visual row
 * it records which technical rows it covers and how many, a state byte per technical row, a
 * reference row, the don't-care needle margins, the row connections and the cycle keys, and it
 * also builds a colour lookup table. Init picks the data source (regionized module or module
 * arrangement), derives the tile and visual row counts, and allocates every [tile][visualRow]
 * array with -1 or null sentinels. It then runs CalcLineState for tile 0, or for every tile of a
 * design technic module. CalcLineState always calls CalculateVisualRowTechnic first, so row ids
 * exist before any states are filled. The query methods call CalcLineState lazily when a row's
 * state is still null, and in tiled layouts they treat the first three visual rows as attribute,
 * repeat and search slots, which is where the recurring offset of 3 comes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    /// <summary>
    /// All jagged [tile][visualRow] arrays share the dimensions NumberTiles x NumberVisualRows
    /// fixed by Init, so a tile and row index valid for one array is valid for all of them.
    /// </summary>
    internal class KeData : IKeData
    {
        #region IKeData implementation

        /// <summary>
        /// the data basis. IMPORTANT: Could be of other kind than KEModule.
        /// Just testing ok if DrawingElementType is KEModule.
        /// </summary>
        public IRegionizedModuleData KeElemData { get; set; }

        /// <summary>
        /// Set from KeElemData.Key only when regionized module data is given; arrangement data
        /// leaves it at its default.
        /// </summary>
        public KeKey16 KeIndex { get; set; }

        /// <summary>
        /// the data basis. IMPORTANT: Could be of other kind than KEModule.
        /// Just testing ok if DrawingElementType is KEModule.
        /// </summary>
        public IModuleArrangementData KaElemData { get; set; }

        /// <summary>
        /// Init sets this to -1 on every path, and nothing in this class changes it afterwards.
        /// </summary>
        public int XStart { get; set; }

        /// <summary>
        /// Needle count of the state data in use; 0 when Init receives neither data source.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Derived differently per path in Init: from the last row's VisualRowNumber, the design
        /// row count, the count of consecutive visual row starts, or the largest tile row count
        /// plus 3.
        /// </summary>
        public int NumberVisualRows { get; set; }

        /// <summary>
        /// 1 for drawing handling, otherwise the keTiles length, which is forced to 1 when it is 0;
        /// it stays untouched when both data sources are null.
        /// </summary>
        public int NumberTiles { get; set; }

        /// <summary>
        /// Init sets this to true on every path.
        /// </summary>
        public bool IsOriginalKE { get; set; }

        public bool IsNaModul { get; set; }

        /// <summary>
        /// Falls back to a dependency-injection instance when null is passed to Init; used for
        /// UpdateVisualRowNumbers and GetVisRowRange.
        /// </summary>
        public IKEInsert KEInsert { get; set; }

        /// <summary>
        /// number of ignored regions at line begin for every tile and visual row.
        /// </summary>
        public int[][] VisualRowDontCares
        {
            get { return _visualRowDontCares; }
            set { _visualRowDontCares = value; }
        }

        /// <summary>
        /// number of first needles with at least one knit row node for every tile and visual row. 
        /// </summary>
        public int[][] VisualRowFirstNoDontCares
        {
            get { return _visualRowFirstNoDontCares; }
            set { _visualRowFirstNoDontCares = value; }
        }

        /// <summary>
        /// number of last needles with at least one knit row node for every tile and visual row. 
        /// </summary>
        public int[][] VisualRowLastNoDontCares
        {
            get { return _visualRowLastNoDontCares; }
            set { _visualRowLastNoDontCares = value; }
        }

        /// <summary>
        /// Indexed [tile][visualRow][technical row within the visual row]. An entry stays null
        /// until CalcLineState fills it, and queries use that null to trigger lazy calculation. The
        /// low values are 0 (other), 1 (knit), 2 (transfer) and 4 (cast-off loop sink); bit 128
        /// marks the reference row, and 192 adds bit 64 for an execute-overwrite row.
        /// </summary>
        public byte[][][] KeVisualRowState
        {
            get { return _keVisualRowState; }
            set { _keVisualRowState = value; }
        }

        /// <summary>
        /// Index of the first technical row of each visual row; -1 marks an unassigned slot, such
        /// as an empty flow-control slot.
        /// </summary>
        public int[][] VisualRowTechnicRowId
        {
            get { return _visualRowTechnicRowId; }
            set { _visualRowTechnicRowId = value; }
        }

        /// <summary>
        /// Index of the last technical row belonging to each visual row, which bounds the cycle
        /// collection and the tile row skipping.
        /// </summary>
        public int[][] VisualRowLastTechnicRowId
        {
            get { return _visualRowLastTechnicRowId; }
            set { _visualRowLastTechnicRowId = value; }
        }

        /// <summary>
        /// One span of row indices per distinct front colour key found on ConnectWithPreviousRow
        /// needles, ordered by key; null when the visual row has none.
        /// </summary>
        public PhxSpan<int>[][][] VisualRowRowConnection
        {
            get { return _visualRowRowConnection; }
            set { _visualRowRowConnection = value; }
        }

        /// <summary>
        /// May be null; CalcLineState finds a tile by its TileNumber property, not by its position
        /// in this array.
        /// </summary>
        public KeTile[] KeTiles
        {
            get { return keTiles; }
            set { keTiles = value; }
        }

        /// <summary>
        /// Technical row treated as the reference of the visual row: an execute-overwrite row, else
        /// the first knit row, else the first technical row as set by CalculateVisualRowTechnic.
        /// </summary>
        public int[][] VisualRowsTechnicReferenceRowId
        {
            get { return _visualRowsTechnicReferenceRowId; }
            set { _visualRowsTechnicReferenceRowId = value; }
        }

        /// <summary>
        /// Allocated only for design technic modules; holds the 1-based VisualRowNumber of the rows
        /// each physical visual row covers, and both logic-row translation methods search it.
        /// </summary>
        public int[][] VisualRowsVisualRowNumber { get { return _visualRowsVisualRowNumber; } set { _visualRowsVisualRowNumber = value; } }

        /// <summary>
        /// Filled only for design technic modules that have a tile row list, from the
        /// RangeMarkRanges of the matching tile row.
        /// </summary>
        public bool[][] VisualRowsIsRangeMark { get { return _visualRowsIsRangeMark; } set { _visualRowsIsRangeMark = value; } }

        /// <summary>
        /// Distinct cycle keys collected from every technical row of the visual row; null when none
        /// of those rows carries cycles.
        /// </summary>
        public List<Key16>[][] VisualRowsCycles { get { return _visualRowsCycles; } set { _visualRowsCycles = value; } }

        /// <summary>
        /// Number of distinct non-empty colours, excluding ColorKeys.ReservedForDelete, seen in the
        /// last CalcLineState run.
        /// </summary>
        public int ColorCount { get; set; }

        /// <summary>
        /// Two tables of ColorCount + 1 entries each, rebuilt by every CalcLineState call; slot 0
        /// maps empty to empty.
        /// </summary>
        public IColorLut[][] ColorLut { get { return colorLut; } set { colorLut = value; } }

        /// <summary>
        /// Number of technical rows grouped into each visual row. The tiled path sets it in
        /// CalculateVisualRowTechnic; the non-tiled path counts it up in CalcLineState.
        /// </summary>
        public int[][] VisualRowRowsCount { get { return _visualRowRowsCount; } set { _visualRowRowsCount = value; } }
        public int VisualRowOffset { get; set; }

        public byte Lage { get; set; }

        /// <summary>
        /// True when the injected insert reports the module as a drawing element type. Visual rows
        /// then map one to one to design rows, and technical row ids are stored as RowIndex + 1.
        /// </summary>
        public bool HandlingAsDrawingModul { get; set; }

        #endregion

        #region private member

        /// <summary>
        /// First row of each visual row, which the non-tiled branch of CalculateVisualRowTechnic
        /// reads; assigned only on the drawing and zero-tile paths of Init.
        /// </summary>
        private IRowData[] _srcVisualRows;
        private int[][] _visualRowDontCares;
        private int[][] _visualRowFirstNoDontCares;
        private int[][] _visualRowLastNoDontCares;
        private byte[][][] _keVisualRowState;
        private int[][] _visualRowRowsCount;
        private int[][] _visualRowTechnicRowId;
        private int[][] _visualRowLastTechnicRowId;
        private int[][] _visualRowsTechnicReferenceRowId;
        private int[][] _visualRowsVisualRowNumber;
        private bool[][] _visualRowsIsRangeMark;
        private PhxSpan<int>[][][] _visualRowRowConnection;
        private List<Key16>[][] _visualRowsCycles;
        private KeTile[] keTiles;
        private IColorLut[][] colorLut;

        #endregion

        // ReSharper disable once InconsistentNaming
        private IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();

        #region construction

        /// <summary>
        /// Chains to the overload below with no tiles, so Init takes the zero-tile path that
        /// derives visual rows from the row numbers.
        /// </summary>
        public KeData(IRegionizedModuleData iKeElemData, IKEInsert keInsert)
            : this(iKeElemData, keInsert, null)
        {
        }

        public KeData(IRegionizedModuleData iKeElemData, IKEInsert keInsert, KeTile[] keTiles)
        {
            Init(iKeElemData, keInsert, keTiles);
        }

        /// <summary>
        /// Arrangement variant, also without tiles; KeElemData stays null, so the drawing and
        /// technic type checks return false.
        /// </summary>
        public KeData(IModuleArrangementData iKaElemData, IKEInsert keInsert)
            : this(iKaElemData, keInsert, null)
        {
        }

        public KeData(IModuleArrangementData iKaElemData, IKEInsert keInsert, KeTile[] keTiles)
        {
            Init(iKaElemData, keInsert, keTiles);
        }

        #endregion

        #region interface implementation

        /// <summary>
        /// Only regionized module data can be a drawing module; arrangement data yields false.
        /// </summary>
        public bool IsDrawingModul()
        {
            if (this.KeElemData == null)
                return false;

            return ModuleTypes.DrawingModule == this.KeElemData.ModuleType;
        }

        public bool IsKnittingArrangement()
        {
            return this.KaElemData != null;
        }
        
        /// <summary>
        /// is deviating from base class, because also modules of type KE_MULTI_TILE_AND_DBR are technic modules
        /// they must then be viewed as with multiple tiles (evaluated in internal CalcLineState(int))
        /// 
        /// </summary>
        /// <returns></returns>
        public bool IsTechnicModul()
        {
            if (KeElemData == null)
                return false;
            // More than one tile makes any regionized module count as technic, whatever its
            // ModuleType.
            return NumberTiles > 1 || false /* ModuleTypes.KeMultiTileAndDbr == KeElemData.ModuleType: other version */ || ModuleTypes.TechnicModule == KeElemData.ModuleType;
        }

        /// <summary>
        /// Re-evaluated on every call by scanning all rows for an attribute, repeat or search row,
        /// because nothing caches the result.
        /// </summary>
        public bool IsDesignTechnicModule()
        {
            if (this.KeElemData == null)
                return false;
            if (false /* ModuleTypes.KeMultiTileAndDbr == this.KeElemData.ModuleType: other version */ || (ModuleTypes.DesignTechnicModule == this.KeElemData.ModuleType && this.KeElemData.StateData.Rows.Any(i => i.IsAttributeRow() || i.IsRepeatRow() || i.IsSearchRow())))
                return true;
            return false;
        }

        /// <summary>
        /// Out-of-range tile or row indices return false rather than throw.
        /// </summary>
        public bool IsSearchRow(int tileNumber, int vRow)
        {
            if (vRow < 0 || vRow >= NumberVisualRows || tileNumber < 0 || tileNumber >= NumberTiles)
            {
                return false;
            }
            // A null state triggers calculation of the whole tile, which also fills
            // VisualRowTechnicRowId before it is read below.
            if (null == this.KeVisualRowState[tileNumber][vRow])
            {
                this.CalcLineState(tileNumber);
            }
            // Visual rows without a technical row, such as skipped flow control slots, are never
            // search rows.
            if (VisualRowTechnicRowId[tileNumber][vRow] < 0)
            {
                return false;
            }
            return KeElemData.StateData.GetRowByIndex(VisualRowTechnicRowId[tileNumber][vRow]).IsSearchRow();
        }

        /// <summary>
        /// Same pattern as IsSearchRow, but tests the technical row with IsRepeatRow.
        /// </summary>
        public bool IsRepeatRow(int tileNumber, int vRow)
        {
            if (vRow < 0 || vRow >= NumberVisualRows || tileNumber < 0 || tileNumber >= NumberTiles)
            {
                return false;
            }
            if (null == this.KeVisualRowState[tileNumber][vRow])
            {
                this.CalcLineState(tileNumber);
            }
            if (VisualRowTechnicRowId[tileNumber][vRow] < 0)
            {
                return false;
            }
            return KeElemData.StateData.GetRowByIndex(VisualRowTechnicRowId[tileNumber][vRow]).IsRepeatRow();
        }
        #region Init

        /// <param name="iKeElemData"></param>
        /// <param name="keInsert"></param>
        /// <param name="keTiles"></param>
        public void Init(IRegionizedModuleData iKeElemData, IKEInsert keInsert, KeTile[] keTiles)
        {
            // Passes null for the arrangement source, so the private Init takes the regionized
            // path.
            this.Init(iKeElemData, null, keInsert, keTiles);
        }

        /// <param name="iKaElemData"></param>
        /// <param name="keInsert"></param>
        /// <param name="keTiles"></param>
        public void Init(IModuleArrangementData iKaElemData, IKEInsert keInsert, KeTile[] keTiles)
        {
            // Passes null for the regionized source, so KeElemData is null and every later branch
            // uses KaElemData.
            this.Init(null, iKaElemData, keInsert, keTiles);
        }

        /// <param name="iKeElemData"></param>
        /// <param name="iKaElemData"></param>
        /// <param name="keInsert"></param>
        /// <param name="keTiles"></param>
        private void Init(IRegionizedModuleData iKeElemData, IModuleArrangementData iKaElemData, IKEInsert keInsert, KeTile[] keTiles)
        {
            // Every call overwrites both sources, so re-initialising with one kind of data clears
            // the other.
            this.KeElemData = iKeElemData;
            this.KaElemData = iKaElemData;
            this.KEInsert = keInsert;
            this.KeTiles = keTiles;

            this.IsOriginalKE = true;

            if (this.KEInsert == null)
            {
                this.KEInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            }

            // With no data at all, no arrays are allocated and no counts are derived. Only the
            // scalar fields are reset, and the final CalcLineState dispatch still depends on
            // HandlingAsDrawingModul and NumberTiles.
            if (this.KeElemData == null && iKaElemData == null) // null for generating convoluted module (convTextBanner)
            {
                this.XStart = -1;
                this.Width = 0;
                this.NumberVisualRows = 0;
                this.Lage = 0;
                this.VisualRowOffset = 0;
            }
            else
            {
                this.XStart = -1;
                // Provisional value; the non-drawing branch below replaces it with the tile count.
                this.NumberTiles = 1;

                if (this.KeElemData != null)
                {
                    this.KeIndex = this.KeElemData.Key;
                    this.Width = this.KeElemData.StateData.NrOfNeedles;
                    // The last row's VisualRowNumber is taken as the row count; for example, a
                    // last row numbered 12 gives 12 visual rows before the branches below possibly
                    // replace it.
                    this.NumberVisualRows = KeElemData.StateData.GetRowByIndex(KeElemData.StateData.NrOfRows - 1).VisualRowNumber;
                }
                else
                {
                    this.Width = this.KaElemData.StateData.NrOfNeedles;
                    this.NumberVisualRows = this.KaElemData.StateData.GetRowByIndex(this.KaElemData.StateData.NrOfRows - 1).VisualRowNumber;
                }

                if (this.ik.HasConsiderAsDrawingElementType(this.KeElemData))
                {
                    // same number as original module (only nessery for reading visibility)
                    this.NumberVisualRows = KeElemData.StateData.NrOfDesignRows;
                    // Each design row becomes one source visual row, so NumberVisualRows equals
                    // NrOfDesignRows.
                    this._srcVisualRows = KeElemData.StateData.DesignRows.ToArray();
                    this.HandlingAsDrawingModul = true;
                }
                else // KEModule and KAModule
                {
                    // With no tiles the count is 0 here, which selects the branch below that
                    // derives visual rows from the row numbers.
                    this.NumberTiles = keTiles != null ? keTiles.Length : 0;

                    if (!IsKnittingArrangement() && this.KeTiles != null) // reset
                    {
                        // For regionized data with tiles, visual row numbers are recomputed from 0
                        // before the tile row counts are read.
                        this.KEInsert.UpdateVisualRowNumbers(this.KeElemData.StateData, 0, true);
                    }

                    // (for example DrawingModul)
                    if (this.NumberTiles == 0)
                    {
                        if (this.KeElemData != null)
                        {
                            // The Where predicate keeps the first row of each visual row number in
                            // sequence, advancing the captured vr on each match; ToArray
                            // enumerates once and in order. Rows numbered 1,1,2,3,3,4 keep
                            // positions 0,2,3,5 and give 4 visual rows. After a gap such as 1,3
                            // nothing matches 2 again, so only 1 row is kept.
                            int vr = KeElemData.StateData.Rows.FirstOrDefault()?.VisualRowNumber ?? 1;
                            this._srcVisualRows = this.KeElemData.StateData.Rows.Where(i =>
                                {
                                    if (i.VisualRowNumber == vr)
                                    {
                                        vr++;
                                        return true;
                                    }
                                    return false;
                                }).ToArray();
                            this.NumberVisualRows = this._srcVisualRows.Count();
                            this.NumberTiles = 1; // count technical module with transfer loops were all lines are considered as same visual line 
                        }
                        else
                        {
                            // Same sequential first-row filter, applied to the arrangement rows.
                            int vr = KaElemData.StateData.Rows.FirstOrDefault()?.VisualRowNumber ?? 1;
                            this._srcVisualRows = this.KaElemData.StateData.Rows.Where(i =>
                            {
                                if (i.VisualRowNumber == vr)
                                {
                                    vr++;
                                    return true;
                                }
                                return false;
                            }).ToArray();
                            this.NumberVisualRows = this._srcVisualRows.Count();
                            this.NumberTiles = 1; // count technical module with transfer loops were all lines are considered as same visual line 
                        }
                    }
                    else
                    {
                        // Reset before taking the maximum over tiles.
                        this.NumberVisualRows = 0;
                        foreach (KeTile currTile in this.keTiles)
                        {
                            if (currTile != null)
                            {
                                // Uses the largest tile plus 3 for the flow control rows.
                                this.NumberVisualRows = Math.Max(this.NumberVisualRows, this.ik.GetVisualRowCount(currTile, true) + 3);
                            }
                        }
                    }

                    this.HandlingAsDrawingModul = false;
                }

                // Leaving here skips allocation and the CalcLineState dispatch, so the row arrays
                // keep whatever they held before.
                if (this.NumberVisualRows <= 0)
                {
                    return;
                }

                // translate visual row number so set m_visualRowOffset to the value of the visual row before the first line
                //
                this.Lage = 0;
                this.VisualRowOffset = 0;

                // Allocates the outer tile arrays. VisualRowsVisualRowNumber is created only for
                // design technic modules, which the logic-row translators use to tell the layouts
                // apart.
                this._visualRowDontCares = new int[this.NumberTiles][];
                this._visualRowFirstNoDontCares = new int[this.NumberTiles][];
                this._visualRowLastNoDontCares = new int[this.NumberTiles][];
                this._keVisualRowState = new byte[this.NumberTiles][][];
                this.VisualRowRowsCount = new int[this.NumberTiles][];
                this._visualRowTechnicRowId = new int[this.NumberTiles][];
                this._visualRowLastTechnicRowId = new int[this.NumberTiles][];
                this._visualRowsCycles = new List<Key16>[this.NumberTiles][];
                this._visualRowsTechnicReferenceRowId = new int[this.NumberTiles][];
                if (this.IsDesignTechnicModule()) this._visualRowsVisualRowNumber = new int[this.NumberTiles][];
                this._visualRowRowConnection = new PhxSpan<int>[this.NumberTiles][][];
                this._visualRowsIsRangeMark = new bool[this.NumberTiles][];

                // Every tile gets NumberVisualRows slots, even when its own row count is smaller,
                // because the count is the maximum over all tiles.
                for (int tileNumber = 0; tileNumber < this.NumberTiles; tileNumber++)
                {
                    this._visualRowDontCares[tileNumber] = new int[this.NumberVisualRows];
                    this._visualRowFirstNoDontCares[tileNumber] = new int[this.NumberVisualRows];
                    this._visualRowLastNoDontCares[tileNumber] = new int[this.NumberVisualRows];
                    this._keVisualRowState[tileNumber] = new byte[this.NumberVisualRows][];
                    this.VisualRowRowsCount[tileNumber] = new int[this.NumberVisualRows];
                    this._visualRowTechnicRowId[tileNumber] = new int[this.NumberVisualRows];
                    this._visualRowLastTechnicRowId[tileNumber] = new int[this.NumberVisualRows];
                    this._visualRowsTechnicReferenceRowId[tileNumber] = new int[this.NumberVisualRows];
                    if (this.IsDesignTechnicModule()) this._visualRowsVisualRowNumber[tileNumber] = new int[this.NumberVisualRows];
                    this._visualRowRowConnection[tileNumber] = new PhxSpan<int>[this.NumberVisualRows][];
                    this._visualRowsIsRangeMark[tileNumber] = new bool[this.NumberVisualRows];
                    this._visualRowsCycles[tileNumber] = new List<Key16>[this.NumberVisualRows];
                }

                // The -1 sentinels mean unassigned. CalculateVisualRowTechnic treats any entry
                // other than -1 as already computed, and the null states mark rows still awaiting
                // CalcLineState.
                for (int tileNumber = 0; tileNumber < this.NumberTiles; tileNumber++)
                {
                    // init
                    for (int iVisualRowIndex = 0; iVisualRowIndex < this._visualRowDontCares[tileNumber].Length; iVisualRowIndex++)
                    {
                        this._visualRowDontCares[tileNumber][iVisualRowIndex] = 0;
                        this._visualRowFirstNoDontCares[tileNumber][iVisualRowIndex] = -1;
                        this._visualRowLastNoDontCares[tileNumber][iVisualRowIndex] = -1;
                        this.VisualRowRowsCount[tileNumber][iVisualRowIndex] = 0;
                        this._visualRowTechnicRowId[tileNumber][iVisualRowIndex] = -1;
                        this._visualRowLastTechnicRowId[tileNumber][iVisualRowIndex] = -1;
                        this._visualRowsTechnicReferenceRowId[tileNumber][iVisualRowIndex] = -1;
                        if (this.IsDesignTechnicModule()) this._visualRowsVisualRowNumber[tileNumber][iVisualRowIndex] = -1;
                        this._visualRowRowConnection[tileNumber][iVisualRowIndex] = null;
                        this._visualRowsIsRangeMark[tileNumber][iVisualRowIndex] = false;
                        this._visualRowsCycles[tileNumber][iVisualRowIndex] = null;
                    }
                }
            }

            // Single-tile and drawing layouts compute tile 0 now. Design technic tiles are all
            // computed eagerly because GetTileNumberAndVRowIndex searches every tile without
            // computing any. Other multi-tile layouts are computed lazily by the query methods.
            if (this.HandlingAsDrawingModul || 1 == NumberTiles)
            {
                this.CalcLineState(0);
            }
            else if(this.IsDesignTechnicModule())
            {
                for (int i = 0; i < NumberTiles; i++)
                    this.CalcLineState(i);
            }
        }
        #endregion Init
        
        /// <summary>
        /// A visual row counts as an arrangement row when it groups more than one technical row, or
        /// when its single row is a transfer or cast-off row. The index is used directly for one
        /// tile, is translated from a logical row for design technic modules (ignoring tileNumber),
        /// and is shifted by 3 otherwise.
        /// </summary>
        public bool IsModuleArrVisRow(int vRow, int tileNumber)
        {
            if (this.NumberTiles <= 0 || this.NumberVisualRows <= 0 || vRow < 0)
            {
                return false;
            }

            if (this.NumberTiles - 1 == 0)
            {
                if (vRow >= this.NumberVisualRows)
                {
                    return false;
                }

                // A count of 0 or 1 falls through to the state byte check; a count of 3, for
                // example, returns true at once.
                if (1 >= this.VisualRowRowsCount[0][vRow])
                {
                    // The mask 6 matches state 2 (transfer) and 4 (cast-off loop sink); knit 1 and
                    // the reference bits 64 and 128 do not match.
                    if (this.KeVisualRowState[0][vRow].Any(i => (i & 6) != 0))
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }
            if (IsDesignTechnicModule())
            {
                // Maps the logical row to a tile and physical index, so the tileNumber argument
                // plays no part in this branch.
                if (!this.GetTileNumberAndVRowIndex(vRow, out int tileNumberx, out int vRowIndexx))
                    return false;

                if (tileNumberx < 0 || tileNumberx >= NumberTiles || -1 == vRowIndexx || vRowIndexx >= this.NumberVisualRows)
                    return false;

                if (1 >= this.VisualRowRowsCount[tileNumberx][vRowIndexx])
                {
                    if (this.KeVisualRowState[tileNumberx][vRowIndexx].Any(i => (i & 6) != 0))
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }

            if (tileNumber < 0 || tileNumber >= NumberTiles)
                return false;

            int visRowReal = vRow;
            // Skips the three flow-control slots; logical row 0 reads physical row 3.
            visRowReal += 3;
            if (visRowReal >= this.NumberVisualRows)
            {
                return false;
            }

            if (1 >= this.VisualRowRowsCount[tileNumber][visRowReal])
            {
                if (this.KeVisualRowState[tileNumber][visRowReal].Any(i => (i & 6) != 0))
                {
                    return true;
                }

                return false;
            }
            
            return true;
        }

        /// <summary>
        /// translation from data row (design logic row) to real visual row if row, line as part of ke module is a line as part of the drawing
        /// <param name="vRow">original index starting with 0</param>
        /// <param name="vRowIndex">real visual row</param>
        /// <param name="tileNumber">of the module</param>
        /// return true if a translation was possible, else false. If vRow is out of range for example
        /// </summary>
        public bool GetTileNumberAndVRowIndex(int vRow, out int tileNumber, out int vRowIndex)
        {
            tileNumber = vRowIndex = -1;

            // Null unless the module is a design technic module, since only then is the array
            // allocated.
            if (this.VisualRowsVisualRowNumber == null)
                return false;
            // Stored numbers are 1-based, so logical row 4 is looked up as 5.
            int storedRowNumber = vRow + 1;
            int tileNumberlocal = -1;
            int vRowIndexlocal = -1;
            Parallel.For(0, this.NumberTiles, (i, state) =>
            {
                var index = Array.FindIndex(this.VisualRowsVisualRowNumber[i], (k) => k == storedRowNumber);
                if (-1 != index)
                {
                    tileNumberlocal = i;
                    vRowIndexlocal = index;
                    state.Stop();
                    return;
                }

                if (state.IsStopped)
                    return;
            });

            // The outputs stay -1 when no tile holds the number, which makes the result false.
            if (0 <= tileNumberlocal)
                tileNumber = tileNumberlocal;
            if (0 <= vRowIndexlocal)
                vRowIndex = vRowIndexlocal;

            return 0 <= tileNumber && 0 <= vRowIndex;
        }

        /// <summary>
        /// translation from data row (design logic row) to real visual row if row, line as part of ke module is a line as part of the drawing
        /// </summary>
        /// <param name="vRowIndex">original index starting with 0</param>
        /// <param name="tileNumber">of the module</param>
        /// <param name="vRowIndexOut">the real visual row</param>
        /// <returns>true if a translation was possible, else false. If vRowIndex i for example out of range</returns>
        public bool GetVRowIndexFromLogicVRow(int vRowIndex, int tileNumber, out int vRowIndexOut)
        {
            vRowIndexOut = -1;

            if (vRowIndex < 0 || tileNumber < 0)
                return false;
            if (tileNumber >= this.NumberTiles)
                return false;

            // Design technic tiles were computed in Init, and their logical index is only compared
            // against stored numbers, never used as an array index, so it needs no bound against
            // NumberVisualRows here.
            if (!IsDesignTechnicModule()) {
                if (vRowIndex >= this.NumberVisualRows)
                    return false;
                if (this.KeVisualRowState[tileNumber][vRowIndex] == null) {
                  this.CalcLineState(tileNumber);
                }
            }

            if (HandlingAsDrawingModul)
            {
                if (vRowIndex >= this.NumberVisualRows)
                    return false;
                vRowIndexOut = vRowIndex;
                return true;
            }

            if (IsDesignTechnicModule())
            {
                if (this.VisualRowsVisualRowNumber == null)
                    return false;
                // Logical row 2 looks for stored number 3 in this tile and returns the physical
                // index where it is found.
                int storedRowNumber = vRowIndex + 1;
                int index = Array.FindIndex(this.VisualRowsVisualRowNumber[tileNumber], (k) => k == storedRowNumber);
                if (-1 != index)
                {
                    vRowIndexOut = index;
                    return true;
                }

                return false;
            }


            // With NumberVisualRows 10, logical row 2 becomes 5, while logical row 7 becomes 10,
            // which is out of range, so the method returns false with -1.
            vRowIndexOut = vRowIndex + 3;
            if (vRowIndexOut >= this.NumberVisualRows)
            {
                vRowIndexOut = -1;
                return false;
            }

            return true;
        }

        /// <summary>
        /// return first visual index for tileNumber with IsExecuteRow()
        /// </summary>
        public int GetFirstExecuteRowInTile(int tileNumber)
        {
            if (tileNumber < 0 || tileNumber >= NumberTiles)
                return 0;

            // A length of 3 or less means the tile has no slot past the attribute, repeat and
            // search rows.
            if (this._visualRowTechnicRowId[tileNumber].Length <= 3)
                return 0;

            // Lazily computes the tile so that slot 3 holds a technical row id.
            if (this.KeVisualRowState[tileNumber][3] == null)
            {
                this.CalcLineState(tileNumber);
            }

            int rowId = this._visualRowTechnicRowId[tileNumber][3];
            if (-1 == rowId)
                return 0;

            return this._visualRowTechnicRowId[tileNumber][3];
        }

        /// <summary>
        /// Scans slots 2, 1 and 0 and returns the visual slot index, not a technical row id, of the
        /// first search row found; -1 when there is none.
        /// </summary>
        public int GetAssociatedSearchRow(int tileNumber)
        {
            if (tileNumber < 0 || tileNumber >= NumberTiles)
                return -1;
            if (this._visualRowTechnicRowId[tileNumber].Length <= 3)
                return -1;

            if (this.KeVisualRowState[tileNumber][3] == null)
            {
                this.CalcLineState(tileNumber);
            }

            for (int i = 2; 0 <= i; i--)
            {
                if (this.IsSearchRow(tileNumber, i))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Mirror of GetAssociatedSearchRow that tests each slot with IsRepeatRow.
        /// </summary>
        public int GetAssociatedRepeatRow(int tileNumber)
        {
            if (tileNumber < 0 || tileNumber >= NumberTiles)
                return -1;
            if (this._visualRowTechnicRowId[tileNumber].Length <= 3)
                return -1;

            if (this.KeVisualRowState[tileNumber][3] == null)
            {
                this.CalcLineState(tileNumber);
            }

            for (int i = 2; 0 <= i; i--)
            {
                if (this.IsRepeatRow(tileNumber, i))
                    return i;
            }
            return -1;
        }


        #endregion

        #region Helper private methods

        // also implemented in ChainTechnic.cs
        public void CalcLineState(int tileNumber)
        {
            // Arrangement data is used only when no regionized data is set.
            var stateData = KeElemData == null ? (IStateDataBase)KaElemData.StateData : KeElemData.StateData;
            var technicElementRows = stateData.Rows.ToArray();
            // The whole needle width is the default window; a found tile narrows it to its
            // inclusive FromNeedle..ToNeedle range.
            int firstNeedle = 0;
            int lastNeedle = stateData.NrOfNeedles - 1;
            var keTile = this.KeTiles?.FirstOrDefault(j => j.TileNumber == tileNumber);
            // Must run before the reads below, since those read the technical row ids and, on the
            // tiled path, the row counts it fills.
            this.CalculateVisualRowTechnic(tileNumber, keTile);
            if(keTile != null)
            {
                firstNeedle = keTile.FromNeedle;
                lastNeedle = keTile.ToNeedle;
            }
            int nRowCount = -1;
            var rowList = keTile != null ? keTile.RowList?.ToArray() : null; // null if old ke was emulated as tiles otherwise null if old convMultiTile otherwise it's designlist
            int firstDesignTileTileNumber = 0;
            int firstDesignTilePlaceInTile = 0;
            // First tile row index, or -1 without a row list; together with lastRowIndex it
            // selects the tiled path.
            var firstRowIndex = rowList?[0].RowIndex ?? -1; // definition (numeration equals logical row number - 1)
            var lastRowIndex = -1;
            if (null != rowList)
            {
                if (0 < rowList.Length)
                {
                    if(-1 != firstRowIndex)
                        lastRowIndex = rowList?.LastOrDefault()?.RowIndex ?? rowList.Length - 1;
                }
            }

            // Tiled path: rows are filtered to the tile's index range, and firstRowIndex converts
            // a RowIndex into a position in the filtered array. For a tile starting at RowIndex
            // 20, row 23 sits at position 3. Results go to this tile; otherwise
            // firstDesignTileTileNumber stays 0.
            if (-1 != firstRowIndex && -1 != lastRowIndex)
            {
                technicElementRows = technicElementRows.Where(i => i.RowIndex >= firstRowIndex && i.RowIndex <= lastRowIndex).ToArray();
                nRowCount = keTile?.LogicalVisualRowCount ?? -1;
                // Adds the three flow-control slots to the tile's logical row count.
                if (0 < nRowCount)
                    nRowCount += 3;
                firstDesignTileTileNumber = tileNumber;
                firstDesignTilePlaceInTile = firstRowIndex;
            }

            // Non-tiled path: each visual row counts the consecutive rows, starting at its first
            // id, whose VisualRowNumber equals position + 1. If visual row 2 starts at row 5, with
            // rows 5 and 6 numbered 2 and row 7 numbered 3, its count becomes 2.
            if (-1 == nRowCount)
            {
                for (int visRowPosition = 0; visRowPosition < NumberVisualRows; visRowPosition++)
                {
                    int rowId = this._visualRowTechnicRowId[firstDesignTileTileNumber][visRowPosition];
                    for (int techRow = rowId; techRow >= 0 && techRow < technicElementRows.Count(); techRow++)
                    {
                        if (visRowPosition + 1 != technicElementRows[techRow].VisualRowNumber)
                        {
                            break;
                        }
                        this.VisualRowRowsCount[firstDesignTileTileNumber][visRowPosition]++;
                    }
                }
            }

            var colorsAll = new HashSet<Key16>();
            colorsAll.Clear();
            // Without a tile row count, every allocated visual row is processed.
            nRowCount = (-1 == nRowCount)? this.NumberVisualRows : nRowCount;
            for (int visRow = 0; visRow < nRowCount; visRow++)
            {
                int technicRowCount = this.VisualRowRowsCount[firstDesignTileTileNumber][visRow];

                // Visual rows with no technical rows keep a null state array.
                if (technicRowCount > 0)
                {
                    var techRowId = 0;
                    // True until a knit or execute-overwrite row has been taken as the reference.
                    var restoreOutcomment = true;
                    // Keyed by the front colour key of connecting needles, giving one growing span
                    // per colour.
                    Dictionary<int, PhxSpan<int>> dictConnection = new Dictionary<int, PhxSpan<int>>();
                    this._keVisualRowState[firstDesignTileTileNumber][visRow] = new byte[technicRowCount];

                    techRowId = this._visualRowTechnicRowId[firstDesignTileTileNumber][visRow];
                    int executeIndex = -1;
                    int executeIndexBySearch = -1;
                    int eIndex = -1;
                    if (-1 != firstRowIndex && -1 != lastRowIndex && null != rowList)
                        eIndex = Array.FindIndex(rowList, j => j.RowIndex == techRowId);
                    int j = 0;
                    // j counts the accepted rows of this visual row and stops at technicRowCount; tile rows
                    // that do not match the next expected row index are skipped without moving j.
                    for (int i = techRowId; i - firstDesignTilePlaceInTile < technicElementRows.Length; i++)
                    {
                        if (j >= technicRowCount)
                            break;
                        else
                        if (-1 != firstRowIndex && -1 != lastRowIndex && null != rowList)
                        {
                            if (-1 == eIndex)
                                break;
                            // Technical rows that are not the next expected tile row are skipped.
                            // With tile rows 10 and 12, row 10 is accepted as j 0, row 11 is
                            // skipped, and row 12 is accepted as j 1.
                            if (rowList[eIndex + j].RowIndex != technicElementRows[i - firstDesignTilePlaceInTile].RowIndex)
                                continue;
                        }

                        this._keVisualRowState[firstDesignTileTileNumber][visRow][j] = 0;
                            // For design technic modules, the first accepted row fixes the visual
                            // row number, and a later row with a different number ends this visual
                            // row.
                            if (this.IsDesignTechnicModule()) {
                               if (null != this._visualRowsVisualRowNumber && -1 == this._visualRowsVisualRowNumber[firstDesignTileTileNumber][visRow])
                               {
                                   this._visualRowsVisualRowNumber[firstDesignTileTileNumber][visRow] = technicElementRows[i - firstDesignTilePlaceInTile].VisualRowNumber;
                               }
                               else if(null != this._visualRowsVisualRowNumber && -1 != this._visualRowsVisualRowNumber[firstDesignTileTileNumber][visRow] && this._visualRowsVisualRowNumber[firstDesignTileTileNumber][visRow] != technicElementRows[i - firstDesignTilePlaceInTile].VisualRowNumber)
                               {
                                   break;
                               }
                               // The range mark is evaluated only while it is still unset for this
                               // visual row.
                               if(null != this._visualRowsIsRangeMark && null != rowList && !this._visualRowsIsRangeMark[firstDesignTileTileNumber][visRow])
                               {
                                    this._visualRowsIsRangeMark[firstDesignTileTileNumber][visRow] = null != rowList[eIndex + j].RangeMarkRanges && rowList[eIndex + j].RangeMarkRanges.Any(br => false /* br.RangeMark == NeedleRangeMark.Outcomment: other version */);
                               }
                        }
                        // A flow-control row ends the loop with its state byte left at 0, and j
                        // does not advance.
                        if (technicElementRows[i - firstDesignTilePlaceInTile].IsRepeatRow() || technicElementRows[i - firstDesignTilePlaceInTile].IsAttributeRow() || technicElementRows[i - firstDesignTilePlaceInTile].IsSearchRow())
                        {
                            break;
                        }

                        // The first knit row becomes the reference unless an execute-overwrite row
                        // was already taken.
                        if (technicElementRows[i - firstDesignTilePlaceInTile].IsKnitRow)
                        {
                            this._keVisualRowState[firstDesignTileTileNumber][visRow][j] = 1;
                            if(restoreOutcomment)
                            {
                                this._visualRowsTechnicReferenceRowId[firstDesignTileTileNumber][visRow] = i;
                                executeIndexBySearch = j;
                                restoreOutcomment = false;
                            }
                        }
                        // An execute-overwrite symbol in the tile row always takes the reference,
                        // replacing a knit reference, and a later such row replaces an earlier
                        // one.
                        if (-1 != firstRowIndex && -1 != lastRowIndex && null != rowList && KnittingElementDataExtensions.IsExecuteRowOverwriteRef(rowList[eIndex + j].SymbolId))
                        {
                            this._visualRowsTechnicReferenceRowId[firstDesignTileTileNumber][visRow] = i;
                            executeIndex = j;
                            restoreOutcomment = false;
                        }
                        // These checks run in order, so a transfer row ends as 2 and a cast-off
                        // loop sink row as 4, overriding the knit value 1.
                        if (technicElementRows[i - firstDesignTilePlaceInTile].IsTransferRow)
                        {
                            this._keVisualRowState[firstDesignTileTileNumber][visRow][j] = 2;
                        }
                        if (technicElementRows[i - firstDesignTilePlaceInTile].IsCastOffLoopSinkRow)
                        {
                            this._keVisualRowState[firstDesignTileTileNumber][visRow][j] = 4;
                        }

                        var colorFrontSrc = technicElementRows[i - firstDesignTilePlaceInTile].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                        var colorRearDest = technicElementRows[i - firstDesignTilePlaceInTile].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                        var symbolId = technicElementRows[i - firstDesignTilePlaceInTile].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                        int ii = 0;
                        // The index ii follows the needle position. Needles outside the window are
                        // cleared. A connecting needle extends the span of its front colour: key K
                        // first seen in row 40 gives (40,1), and seen again in row 42 gives
                        // (40,3). The key is read before that needle is cleared.
                        symbolId.ForEach(s => {
                            if (ii < firstNeedle || ii > lastNeedle)
                            {
                                colorFrontSrc[ii] = Key16.Empty;
                                colorRearDest[ii] = Key16.Empty;
                            }
                            else if (SymbolId.ConnectWithPreviousRow == s)
                            {
                                if (!dictConnection.TryGetValue(colorFrontSrc[ii].Key, out var connectionSpan))
                                {
                                    var span = new PhxSpan<int>(i, 1);
                                    dictConnection.Add(colorFrontSrc[ii].Key, span);
                                }
                                else
                                {
                                    dictConnection[colorFrontSrc[ii].Key] = new PhxSpan<int>(connectionSpan.Start, i - connectionSpan.Start + 1);
                                }

                                // Reset all data for this needle
                                colorFrontSrc[ii] = Key16.Empty;
                                colorRearDest[ii] = Key16.Empty;
                            }
                            ii++;
                        });

                        // Collects the non-empty front and rear colours left after the clearing
                        // above.
                        foreach (var c in colorFrontSrc.Occurrences.Concat(colorRearDest.Occurrences))
                        {
                            if (Key16.Empty.Key != c.Key)
                                colorsAll.Add(c);
                        }
                        // Only accepted rows advance j, which keeps the state index aligned with
                        // the tile row list via eIndex + j.
                        j++;
                    }

                    // Flag priority: an execute-overwrite row gets 192, else the first knit row
                    // gets 128, else the first row gets 128; index 0 exists because
                    // technicRowCount is positive.
                    if (0 <= executeIndex)
                        this._keVisualRowState[firstDesignTileTileNumber][visRow][executeIndex] |= 192; // set reference flag
                    else if (0 <= executeIndexBySearch)
                        this._keVisualRowState[firstDesignTileTileNumber][visRow][executeIndexBySearch] |= 128;
                    else
                        this._keVisualRowState[firstDesignTileTileNumber][visRow][0] |= 128;

                    // Spans are stored ordered by colour key, so their order does not depend on
                    // dictionary insertion.
                    if (dictConnection.Any())
                    {
                        var tmp = dictConnection.OrderBy(i => i.Key).Select(s => s.Value).ToArray();
                        if (tmp.Any())
                        {
                            this._visualRowRowConnection[firstDesignTileTileNumber][visRow] = new PhxSpan<int>[tmp.Length];
                            Array.Copy(tmp, 0, _visualRowRowConnection[firstDesignTileTileNumber][visRow], 0, tmp.Length);
                        }
                    }

                    #region check dont cares
                    // this code assumes that there are no back-to-back knit rows and checks only the row above which contained the actual row data
                    this._visualRowDontCares[firstDesignTileTileNumber][visRow] = stateData.NrOfNeedles;
                    // NrOfNeedles is the starting value, so any smaller margin sum replaces it.
                    // Only the first technical row of the visual row is examined, and a first id
                    // past the filtered rows leaves the start value.
                    if (this._visualRowTechnicRowId[firstDesignTileTileNumber][visRow] - firstDesignTilePlaceInTile < technicElementRows.Count())
                    {
                        // Writeable needle action arrays, which the connecting-needle pass below
                        // changes before the counts are taken.
                        var naFrontSrc = technicElementRows[this._visualRowTechnicRowId[firstDesignTileTileNumber][visRow] - firstDesignTilePlaceInTile].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        var naRearSrc = technicElementRows[this._visualRowTechnicRowId[firstDesignTileTileNumber][visRow] - firstDesignTilePlaceInTile].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                        int maskLeft = 0;
                        int maskRight = 0;
                        INeedleDataSymbolId symbolIdx = null;
                        if (this.ik.HasConsiderAsDrawingElementType(this.KeElemData))
                        {
                            // For drawing handling the ids were stored as RowIndex + 1, so
                            // subtracting 1 reads the symbols of the source design row itself.
                            symbolIdx = technicElementRows[this._visualRowTechnicRowId[firstDesignTileTileNumber][visRow] - 1 - firstDesignTilePlaceInTile].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                        }
                        if (null != naFrontSrc && null != naRearSrc)
                        {
                            var symbols = technicElementRows[this._visualRowTechnicRowId[firstDesignTileTileNumber][visRow] - firstDesignTilePlaceInTile].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                            if (null != symbols)
                            {
                                int jj = 0;
                                // Connecting needles inside the window are set to Float on both
                                // beds, so the counts below judge them as Float rather than by
                                // their own action.
                                symbols.ForEach(i =>
                                {
                                    if (firstNeedle <= jj && jj <= lastNeedle && SymbolId.ConnectWithPreviousRow == i)
                                    {
                                        naFrontSrc[jj] = NeedleActionId.Float;
                                        naRearSrc[jj] = NeedleActionId.Float;
                                    }
                                    jj++;
                                });
                            }
                            // Count the don't cares from the left side until a first visible needle found an evaluate for n1 the don't cares (don't cares count uniform for all rows to set the entire bold frame starting for every row at the minCol of all don't cares)          
                            int cnt2Front = 0;
                            int cnt2Rear = 0;
                            // Counts don't-care needles from the left edge of the window, stopping
                            // at the first real action, or in drawing mode at the first symbol
                            // that is not a don't-care symbol.
                            for (int ii = firstNeedle; ii <= lastNeedle; ii++)
                            {
                                if (
                                    !naFrontSrc[ii].IsDontCare()
                                    || (null != symbolIdx && !this.ConsiderAsDontCareSymbol(symbolIdx[ii]))
                                )
                                {
                                    break;
                                }
                                cnt2Front++;
                            }
                            for (int ii = firstNeedle; ii <= lastNeedle; ii++)
                            {
                                if (
                                    !naRearSrc[ii].IsDontCare()
                                    || (null != symbolIdx && !this.ConsiderAsDontCareSymbol(symbolIdx[ii]))
                                )
                                {
                                    break;
                                }
                                cnt2Rear++;
                            }
                            // Both beds must be don't care, so front 4 and rear 2 give a left
                            // margin of 2.
                            maskLeft = Math.Min(cnt2Front, cnt2Rear);

                            // Same for the right side, search for two versions, one matching the left end of the drawing
                            cnt2Front = 0;
                            cnt2Rear = 0;
                            // Mirrors the left scan from the right edge of the window inward.
                            for (int ii = lastNeedle; firstNeedle <= ii; ii--)
                            {
                                if (
                                    !naFrontSrc[ii].IsDontCare()
                                    || (null != symbolIdx && !this.ConsiderAsDontCareSymbol(symbolIdx[ii]))
                                )
                                {
                                    break;
                                }
                                cnt2Front++;
                            }
                            for (int ii = lastNeedle; firstNeedle <= ii; ii--)
                            {
                                if (
                                    !naRearSrc[ii].IsDontCare()
                                    || (null != symbolIdx && !this.ConsiderAsDontCareSymbol(symbolIdx[ii]))
                                )
                                {
                                    break;
                                }
                                cnt2Rear++;
                            }
                            maskRight = Math.Min(cnt2Front, cnt2Rear);

                        }

                        // Both values are offsets from firstNeedle. For needles 10..29 with
                        // maskLeft 3 and maskRight 5, First is 3 and Last is 19 - 5 = 14, which is
                        // needle 24.
                        this._visualRowFirstNoDontCares[firstDesignTileTileNumber][visRow] = maskLeft;
                        this._visualRowLastNoDontCares[firstDesignTileTileNumber][visRow] = lastNeedle - firstNeedle - maskRight;

                        // the real DontCares are the minimum of the two sides
                        if (maskLeft + maskRight < this._visualRowDontCares[firstDesignTileTileNumber][visRow])
                        {
                            // Margins 3 and 5 give 8. A fully don't-care 20-needle row on a
                            // 20-needle module gives 40, which is not smaller, so the value stays
                            // 20.
                            this._visualRowDontCares[firstDesignTileTileNumber][visRow] = maskLeft + maskRight;
                        }
                    }
                    #endregion check dont cares
                }
            }

            // ReservedForDelete is excluded from the count and from the table.
            if (1 <= colorsAll.Count && colorsAll.Contains(ColorKeys.ReservedForDelete))
                colorsAll.Remove(ColorKeys.ReservedForDelete);
            this.ColorCount = colorsAll.Count;
            this.ColorLut = new IColorLut[2][];
            // Arrays get one extra slot for the empty mapping at index 0; 3 colours give length 4.
            this.ColorLut[0] = new IColorLut[this.ColorCount + 1];
            this.ColorLut[1] = new IColorLut[this.ColorCount + 1];
            this.ColorLut.Initialize();
            for (int j = 0; j < 2; j++)
            {
                this.ColorLut[j][0] = new ColorLut { ColorSet = Key16.Empty, ColoNew = Key16.Empty };
                int i = 1;
                // Colours fill slots 1 onward in HashSet enumeration order, each mapped to itself
                // in both tables.
                foreach (var c in colorsAll)
                {
                    this.ColorLut[j][i] = new ColorLut
                    {
                        ColorSet = c,
                        ColoNew = c
                    };
                    i++;
                }
            }
        }

        /// <param name="symbolId"></param>
        /// <returns></returns>
        private bool ConsiderAsDontCareSymbol(SymbolId symbolId)
        {
            return
                SymbolId.RapportChange == symbolId
                || 0 == (ushort)symbolId // Symbol appointed point
                || 1249 == (ushort)symbolId // definition new knitting cycle symbolId.CheckboardCycleStart
                || 2420 == (ushort)symbolId // coming / going in-out point
            ;
        }

        // also implemented in ChainTechnic.cs
        /// <param name="tileNumber"></param>
        /// <param name="keTile"></param>
        private void CalculateVisualRowTechnic(int tileNumber, KeTile keTile)
        {
            KeTile.RowData[] keTileData = null;
            if (0 < this.NumberTiles && -1 < tileNumber)
            {
                keTileData = keTile?.RowList?.ToArray();
                if (null != keTileData)
                {
                    // A tile with its row list already holding an id other than -1 counts as
                    // computed.
                    if(this._visualRowTechnicRowId[tileNumber].Any(r => -1 != r))
                        return;
                }
            }

            if (0 == NumberTiles || -1 == tileNumber || null == keTileData)
            {
                // The non-tiled path always writes tile 0, so that is the tile checked for earlier
                // results.
                if (this._visualRowTechnicRowId[0].Any(r => -1 != r))
                    return;
            }

            if (0 == NumberTiles || -1 == tileNumber || null == keTileData)
            {
                // Each source visual row spans from its own RowIndex to the next source's RowIndex
                // - 1, and the last one ends at the state data's last row. Sources at 0, 3 and 7
                // with last row 9 give 0..2, 3..6 and 7..9. Row counts are left to CalcLineState.
                for (int i = 0; i < _srcVisualRows.Length; i++)
                {
                    if (_srcVisualRows[i] != null)
                    {
                        if (this.HandlingAsDrawingModul)
                        {
                            this._visualRowTechnicRowId[0][i] = _srcVisualRows[i].RowIndex + 1;
                        }
                        else
                        {
                            this._visualRowTechnicRowId[0][i] = _srcVisualRows[i].RowIndex;
                        }
                        if (i + 1 < _srcVisualRows.Length)
                        {
                            if (_srcVisualRows[i + 1] != null)
                            {
                
                                this._visualRowLastTechnicRowId[0][i] = _srcVisualRows[i + 1].RowIndex - 1;
                            }
                        }
                        else
                        {
                            if (this.KeElemData != null)
                            {
                                this._visualRowLastTechnicRowId[0][i] = KeElemData.StateData.LastRow.RowIndex;
                            }
                            else if (this.KaElemData != null)
                            {
                                this._visualRowLastTechnicRowId[0][i] = KaElemData.StateData.LastRow.RowIndex;
                            }
                        }
                        // Collects distinct cycle keys across the whole technical range of the
                        // visual row, skipping rows GetRowByIndex does not return.
                        for (int rowIndex = this._visualRowTechnicRowId[0][i]; rowIndex <= this._visualRowLastTechnicRowId[0][i]; rowIndex++)
                        {
                            IRowData row = null;
                            if (this.KeElemData != null)
                            {
                                row = this.KeElemData.StateData.GetRowByIndex(rowIndex);
                            }
                            else if (this.KaElemData != null)
                            {
                                row = this.KaElemData.StateData.GetRowByIndex(rowIndex);
                            }
                            if ((row != null))
                            {
                                var rowCycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                                if (rowCycles != null && rowCycles.Keys.Length != 0)
                                {
                                    if (_visualRowsCycles[0][i] == null)
                                    {
                                        _visualRowsCycles[0][i] = new List<Key16>();
                                    }
                                    foreach (var key in rowCycles.Keys)
                                    {
                                        if (!_visualRowsCycles[0][i].Contains(key))
                                        {
                                            _visualRowsCycles[0][i].Add(key);
                                        }
                                    }
                                }
                            }

                        }
                        // On this path the reference defaults to the first technical row;
                        // CalcLineState may move it later.
                        this._visualRowsTechnicReferenceRowId[0][i] = this._visualRowTechnicRowId[0][i];
                    }
                }

                return;
            }

            // Tiled path: walks the tile's rows and assigns each to the next visual slot, with
            // tileRowIndex and visRowIndex advancing independently.
            int tileRowIndex = 0;
            int visRowIndex = 0;
            bool isdesignTechnicModule = this.IsDesignTechnicModule();
            // Design technic modules also include design rows when the visual row range is
            // resolved.
            RowDataType rowDataType = isdesignTechnicModule ? (RowDataType.TechnicRowType | RowDataType.DesignRowType) : RowDataType.TechnicRowType;
            while (tileRowIndex < keTileData.Length)
            {
                // A tile row that does not fit the current flow-control slot leaves that slot at
                // -1 and is retried at the next slot. A leading search row skips slots 0 and 1 and
                // lands in slot 2; an ordinary first row lands in slot 3.
                if (visRowIndex < 3) // 3 is number of visible flow control rows (reverence, repeat, search)
                {
                    if (0 == visRowIndex && !KnittingElementDataExtensions.IsAttributeRow(keTileData[tileRowIndex].SymbolId))
                    {
                        ++visRowIndex;
                        continue;
                    }
                    else if (1 == visRowIndex && !KnittingElementDataExtensions.IsRepeatRow(keTileData[tileRowIndex].SymbolId))
                    {
                        ++visRowIndex;
                        continue;
                    }
                    else if (2 == visRowIndex && !KnittingElementDataExtensions.IsSearchRow(keTileData[tileRowIndex].SymbolId))
                    {
                        ++visRowIndex;
                        continue;
                    }
                }
                int technicalRowId = keTileData[tileRowIndex].RowIndex;
                // design only
                IList<IRowData> visRowRange = this.KEInsert.GetVisRowRange(KeElemData == null ? KaElemData.StateData : KeElemData.StateData, keTile, technicalRowId, rowDataType, out int lastTechnicRowId);

                // Rows beyond the allocated slots are dropped, but tileRowIndex still advances
                // below.
                if (visRowIndex < this._visualRowTechnicRowId[tileNumber].Length)
                {
                    this._visualRowTechnicRowId[tileNumber][visRowIndex] = technicalRowId;
                    // Without a range the visual row counts as a single technical row.
                    this._visualRowRowsCount[tileNumber][visRowIndex] = visRowRange != null ? visRowRange.Count() : 1;
                    this._visualRowLastTechnicRowId[tileNumber][visRowIndex] = lastTechnicRowId;

                    // For design technic modules with more than one row, the stored first id is
                    // moved one past technicalRowId.
                    if (isdesignTechnicModule && 1 < this._visualRowRowsCount[tileNumber][visRowIndex])
                    {
                        this._visualRowTechnicRowId[tileNumber][visRowIndex]++;
                    }

                    if (null != visRowRange)
                    {
                        foreach (IRowData row in visRowRange)
                        {
                            var rowCycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                            if (rowCycles != null && rowCycles.Keys.Length != 0)
                            {
                                if (_visualRowsCycles[tileNumber][visRowIndex] == null)
                                {
                                    _visualRowsCycles[tileNumber][visRowIndex] = new List<Key16>();
                                }
                                foreach (var key in rowCycles.Keys)
                                {
                                    if (!_visualRowsCycles[tileNumber][visRowIndex].Contains(key))
                                    {
                                        _visualRowsCycles[tileNumber][visRowIndex].Add(key);
                                    }
                                }
                            }
                        }
                    }

                    ++visRowIndex;
                }

                // Skips the tile rows already covered by the range. For tile rows 10, 11, 12, 13
                // with last id 12, the loop stops on 12 and the step below moves on to 13.
                while(keTileData[tileRowIndex].RowIndex < lastTechnicRowId && ++tileRowIndex < keTileData.Length)
                {
                    continue;
                }

                ++tileRowIndex;
            }


        }
        #endregion

    }
}
