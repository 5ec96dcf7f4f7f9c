/*
 * Keeps the working state of KA creation, made up of row lists, KE and tile dictionaries, two-slot
 * key arrays, a set of symbol ids and helper services fetched from DependencyInjectionFactory. It
 * also holds helpers that locate the transfer row for a key row. GetLastVisualRowTransferKey
 * caches one transfer row per visual row in aTransferkey and inserts it into SrcState on first
 * demand. SearchInDictTransferRange falls back on that cache, without inserting, when the preset
 * search fails, and it accepts a hit only when an assignment is found and the row lies past the
 * border row. The nested MoveRange records needle-range shifts through PickUpMoveTransferRanges;
 * MoveTransferInRange and AdaptFrayedBorder then work through their lists and empty them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business;

using Phx.Components.Infrastructure;

namespace Phx.Components.Technic;

/// <summary>
/// Klasse zur Erstellung von KeData von einer gesamten KA und KA-Form
/// </summary>
public partial class KACreateUtil : IKACreateUtil
{
    private HashSet<uint> setAssignPatternRowControlData = [];

    private List<IRowData> aFilledRows = [];
    private HashSet<IRowData> aNoTransferStartRows = [];


    private Dictionary<uint, IKeData> dictKe = [];
    private Dictionary<ushort, IKeData> dictKa = [];
    private Dictionary<uint, FormKeTile> dictFormKeTile = [];
    private Dictionary<uint, IKeData> dictNaKe = [];
    private List<IRowData> aInsRowRange = [];
    private List<KAArrangement> aKAArrangementList = [];

    /// <summary>
    /// These two-slot arrays, and the Key16 and SystemModificationKind arrays below, allocate only
    /// the outer level; each inner array stays null until something assigns it.
    /// </summary>
    private Key16[][] aEmptyArray = new Key16[2][];
    /// <summary>
    /// Helpers are fetched in field initializers, which run before the empty constructor body, so
    /// every instance holds them from the moment it is created.
    /// </summary>
    private IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();
    private IKENeedleDataUsed ikeNeedleDataUsed = DependencyInjectionFactory.GetInstance<IKENeedleDataUsed>();
    private IKEMatching matcher = DependencyInjectionFactory.GetInstance<IKEMatching>();
    private IDetermineDesignSymbols designSymbols = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
    private Key16[][] aColor = new Key16[2][];
    private Key16[][] aColorSave = new Key16[2][];
    private Key16[][] aColorModulVisualRow = new Key16[2][];
    private Key16[][] aMLSave = new Key16[2][];
    private SystemModificationKind[][] aNotSunkenSave = new SystemModificationKind[2][];
    private List<MAPatternRow[]> aAssignListMAPattern = [];
    private List<(IRowData, int)> rowsContainJcSymbols = [];

    /// <summary>
    /// Ids are only tested for membership; the HashSet ignores the grouping and order of the
    /// literal and stores a repeated id once.
    /// </summary>
    private readonly HashSet<Guid> hashSetJcSymbolIds = new()
    {
      // Music strips
      new Guid("2A12E6F4-0B18-4103-862A-9ACF4D0C00AA"),
      new Guid("0F699F89-FE30-4D5C-8120-32CDCE2C4CD0"),
      new Guid("ABD3CB33-6C17-42A9-B267-9293B3882145"),
      new Guid("3E59A5BD-98FA-4042-823A-FD571EE451FA"),
      new Guid("CB10DA9D-A7E2-4298-AA85-4CA98A2649F3"),
      new Guid("E4540B5C-3519-443F-B095-9667871009C0"),
      new Guid("AC4FB85E-0892-40DD-99E1-C9D0F04B4F39"),
      new Guid("1A633ADC-2B33-4DD3-8440-69B885E0612B"),

      // Intarsia borders
      new Guid("CB920322-074A-4BBD-864A-89BEBC8F5D75"),
      new Guid("D42155B0-42B6-4186-BA60-737FC5D4702A"),
      new Guid("4B0466B4-6888-4115-BE71-C8082BC0A717"),
      new Guid("40EBE6F6-DF71-429A-B623-90914BF431FB"),
      new Guid("55B89BA5-F219-413F-8558-5750B4B5C5C5"),
      new Guid("EDF3CC9C-9FF5-4ACD-BEA9-4F8A1D1F49D1"),
      new Guid("2D9FEB72-8B9A-486B-8C73-174AFFAC1982"),
      new Guid("438583B6-DD16-48C8-8DCE-77B761733D09"),

      // Key shapes
      new Guid("D66A13BB-21C4-4BE9-A116-D3C61C0126BA"),

      // Shortrows arrows
      new Guid("FE19C9A0-659C-4D53-80CA-182761161043"),
      new Guid("4DADCFA4-367A-4DD8-B9C4-016D7900DE0E"),
      new Guid("A93A06F4-81BA-441D-A871-C2A780D56F9E"),

      // ICW dash line
      new Guid("01B3DA9A-41F9-4A69-A86B-4F1661FEA8CE"),

      // Keep loop
      new Guid("094E5B7D-25C1-402C-8E04-4D6A6A351B4B"),
      new Guid("E9E926D5-CB4B-44EC-9C5B-12ED5129DE7C"),
      new Guid("FC7E72FD-C20A-4655-AE64-C0E20B01F8F5"),
      new Guid("15C69E0B-AF6E-40B9-BBE7-4C6C41984979"),

      // Fixed notch
      new Guid("0E3E1D54-A666-4628-9834-8783FC143350"),

      // Select items
      new Guid("71194B09-D967-474C-88AC-51BB4C405620"),

      // unravel.flat
      new Guid("24D84758-27E5-4AA8-A9AE-462BF212AC5B"),

      // Scrap
      new Guid("5F892E5E-0689-44D2-AB93-3133B9313446"),
      new Guid("2E3DC947-89CE-4D9B-A142-CE1D244F560A"),

      // Transitional stitch
      new Guid("884A323F-D531-4BF8-A371-9F3AE88F8133"),
      new Guid("CA6B6E07-75E6-48FC-B2A8-D72F69796310"),

      // Color change
      new Guid("87ACDFC8-F258-4F61-AB97-F2071CCAF9E3"),
      new Guid("33B80527-7461-47B5-B369-28D3A15BE04B"),

      // Slope knitting
      new Guid("57D07E84-731B-429D-8F6B-4A030BBFD8EE"),

      // Plated
      new Guid("22E66951-B0A5-4B85-9BF0-FD3C0BA69583"),
      new Guid("435EB92B-F90E-41CD-B584-4F69621AC669"),

      // Multi knitting
      new Guid("67B051D3-85A9-4509-8E76-5BFAC5FF68D2"),

      // Intarsia band
      new Guid("C0D0BD89-F0D5-4F69-A8FA-AC1B9E69DD72"),

      // Placing trace stitch
      new Guid("D0BDB5DD-4080-4512-BFC5-9B5E5D73AEC8")
    };

    /// <summary>
    /// The property has no setter, but any caller can still add to or clear the list it returns.
    /// </summary>
    public List<EvidenceMessage> KAUtilsErrorList { get; } = [];

    private Dictionary<KeKey16, List<FormKeTile>> dictKeTiles = [];
    private Dictionary<KeKey16, bool> dictComparison = [];
    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

    private SymbolId[] allocSymbolIds = new SymbolId[1000];
    private KACreateUtil.MoveRange moveRange = new KACreateUtil.MoveRange();
    private HashSet<int> setNarrowingVRows = [];
    private List<IRowData> listNarrowingRows = [];
    private readonly ISearchSettings iSearchSettingsC = DependencyInjectionFactory.GetInstance<ISearchSettings>();
    private readonly ISearchSettings iSearchSettingsT = DependencyInjectionFactory.GetInstance<ISearchSettings>();

    public KACreateUtil()
    {
    }

    private static readonly TraceSwitch TraceSwitch = new TraceSwitch("Technic.KACreateUtil.TraceSwitch", "Technic.KACreateUtil Trace Switch");

    /// <summary>
    /// Orders nulls first, then entries whose IsKnittingInVRow is true, and treats every other pair
    /// as equal. Example: [plain, null, knitting] sorts to [null, knitting, plain]; two knitting
    /// rows compare as 0, so their relative order is left to the sort used.
    /// </summary>
    private sealed class KeTileVRowComparer : IComparer<KeTileVRow>
    {
        public int Compare(KeTileVRow vr1, KeTileVRow vr2)
        {
            if (vr1 == null)
            {
                if (vr2 == null)
                    return 0;

                return -1;
            }

            if (vr2 == null)
                return 1;

            if (vr1.IsKnittingInVRow)
            {
                if (vr2.IsKnittingInVRow)
                    return 0;

                return -1;
            }
            else if (vr2.IsKnittingInVRow)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// Returns the RowUid of the first down entry in the key row's assignment that is not
    /// uint.MaxValue. It returns uint.MaxValue when the row has no entry in dictWorkUidRow, when
    /// that entry has no down entries, or when it is not a TAssignRow, checked in that order.
    /// </summary>
    private uint CheckKeyForDownRangeBorder(IRowData iRowDataKeyRow)
    {
        //check down borders

        ITAssignRow dictValueBorder;
        if (!dictWorkUidRow.TryGetValue(iRowDataKeyRow.RowId, out dictValueBorder))
            return uint.MaxValue;

        if (!dictValueBorder.ADown.Any<IStructStructTranfer>())
            return uint.MaxValue;

        if (dictValueBorder is not TAssignRow tAssignRowEffective)
            return uint.MaxValue;

        uint value = tAssignRowEffective.ADown
            .Select<IStructStructTranfer, uint>((Func<IStructStructTranfer, uint>)(s => s.RowUid))
            .DefaultIfEmpty<uint>(uint.MaxValue)
            .FirstOrDefault<uint>((Func<uint, bool>)(i => i != uint.MaxValue));

        return value;
    }
    /// <summary>
    /// Hands out one transfer row per visual row, cached in aTransferkey by index. With
    /// hasInsertIfNotPresent false it only reads the cache and may return null. Otherwise an empty
    /// slot is filled by inserting a new row into SrcState at the row range of the last valid LUT
    /// row, so later calls get the same row.
    /// </summary>
    private IRowData GetLastVisualRowTransferKey(uint visualRow, bool hasInsertIfNotPresent = true)
    {
        int index = (int)visualRow;
        if ((int)visualRow >= this.aTransferkey.Count)
        {
            // The list is padded with nulls up to and including the index: Count 3 and visualRow 5
            // give missingCount 3, which raises Count to 6 so that slot 5 exists.
            int missingCount = index - this.aTransferkey.Count + 1;
            for (int index1 = 0; index1 < missingCount; ++index1)
                this.aTransferkey.Add((IRowData)null);
        }
        if (this.aTransferkey[index] == null && hasInsertIfNotPresent)
        {
            IRowData validRowUidInLut = this.rowColDataCache.GetLastValidRowUidInLut(visualRow);
            // Without a valid LUT row nothing is inserted and the slot stays null, so a later call
            // tries again.
            if (validRowUidInLut == null)
                return (IRowData)null;
            int rowNumber;
            this.ik.GetVisRowRange(this.SrcState, validRowUidInLut.RowId, RowDataType.TechnicRowType, out rowNumber);
            IRowData[] irowDataArray = this.SrcState.InsertRows(rowNumber, 1, true, false, false);
            ControlDataKind[] kakNew = ConstDataValues.KAControlDataKindsAllNMIns;
            IRowData rowByIndex = this.SrcState.GetRowByIndex(rowNumber);
            // The final flag passed to CopyShapeAndControlData is true only when the source state
            // is a Technic state.
            int num = this.SrcState.StateKind == StateKind.Technic ? 1 : 0;
            // Shape and control data of the row at rowNumber are copied over all needles, from 0
            // for NrOfNeedles, into the inserted row using the KAControlDataKindsAllNMIns kinds.
            this.CopyShapeAndControlData(this.SrcState, rowByIndex, 0, this.SrcState.NrOfNeedles, irowDataArray, kakNew, rowByIndex, false, num != 0);
            this.aTransferkey[index] = irowDataArray[0];
        }
        return this.aTransferkey[index];
    }

    /// <summary>
    /// Finds the transfer row that serves key row idRow at needle column nx and returns its
    /// assignment from dictTransferRanges. value is non-null only when true is returned, but
    /// iRowDataStructT may keep the row it found even when the result is false.
    /// </summary>
    private bool SearchInDictTransferRange(IRowData idRow, KAArrangement ka, int nx,
      IRowData iRowDataSearchBorder, bool isUp, out ITAssignRow value, out IRowData iRowDataStructT)
    {
        value = null;
        iRowDataStructT = null;

        // The search covers a single column, one needle wide, in the given direction and across
        // visual rows, starting from idRow; its first PresetUidRows entry is used below.
        SearchSettings searchSettings = new();
        searchSettings.Init();
        searchSettings.Column = nx;
        searchSettings.SpanLength = 1;
        // other version (search presets): searchSettings.Presetting = ExpandFlags.CheckShapes | ExpandFlags.CheckControlData;
        searchSettings.IsUp = isUp;
        searchSettings.IsOnlyInVisualRow = false;
        searchSettings.RowData = idRow;

        if (!this.rowColDataCache.SearchPresettingTransfer(searchSettings))
        {
            if (this.IsKwMode)
                return false;

            // wenn die Keyform nicht aber der Transfer in der LUT innerhalb der Form war, dann können wir den Transfer aus ihrer Spalte kriegen
            if (idRow?.VisualRowNumber is int visualRowNumber)
                iRowDataStructT = this.GetLastVisualRowTransferKey((uint)visualRowNumber, false);

            // The cache was read without insertion, so a visual row that never got a transfer row
            // ends the search with false.
            if (iRowDataStructT == null)
                return false;

            searchSettings.PresetUidRows.Add((iRowDataStructT, 0));

            // The cached row is accepted only if it and idRow lie on the same side of the form
            // border at column nx; if one is inside the form and the other outside, the result is
            // false.
            if (this.rowColDataCache.IsPositionInsideForm(iRowDataStructT.RowId, nx, true) != this.rowColDataCache.IsPositionInsideForm(idRow.RowId, nx, true))
            {
                return false;
            }
        }
        uint borderRowIndex = uint.MaxValue;
        if (iRowDataSearchBorder != null)
            borderRowIndex = (uint)iRowDataSearchBorder.RowIndex;

        // Whichever path ran, the first preset row becomes the transfer row handed back through
        // iRowDataStructT.
        var presetUidrow = searchSettings.PresetUidRows.First();
        iRowDataStructT = presetUidrow.Item1;
        
        // CheckKeyForMaIntersection looks the transfer row up in dictTransferRanges together with
        // ka, and nothing is accepted unless it yields a value.
        this.CheckKeyForMaIntersection(iRowDataStructT.RowId, ka, this.dictTransferRanges, out value);
        if (value != null)
        {
            if (borderRowIndex != uint.MaxValue)
            {
                // With a border row, the transfer row must have a higher row index: border 10 with
                // transfer row 12 returns true, while border 10 with transfer row 8 falls through
                // to false.
                if ((long)borderRowIndex < presetUidrow.Item1.RowIndex)
                    return true;
            }
            else
                return true;
        }

        value = null;
        return false;
    }
    private bool IsInDictTransferRange(uint uidRow, out ITAssignRow value)
    {

        if (this.dictTransferRanges.TryGetValue(uidRow, out value))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the UidRow of the last entry whose UidRow is not uint.MaxValue, or uint.MaxValue if
    /// there is none. For example, UidRows [4, 7, MaxValue] give 7 and an empty array gives
    /// MaxValue.
    /// </summary>
    private uint GetLastValidRow(MAPatternRow[] paAssignVec)
    {
        return paAssignVec.LastOrDefault<MAPatternRow>((Func<MAPatternRow, bool>)(i => i.UidRow != uint.MaxValue))?.UidRow ?? uint.MaxValue;
    }

    #region other region

    internal partial class MoveRange : IEquatable<KACreateUtil.MoveRange>
    {
        /// <summary>
        /// xBorder, areaWidth and rackingStep give the border needle, the width of the needle range
        /// and the shift applied to it; MoveTransferInRange and AdaptFrayedBorder place the range
        /// relative to xBorder differently for the same entryDirection.
        /// </summary>
        private int xBorder;
        private int areaWidth;
        private int rackingStep;
        private IRowData iRowInsert;
        private IRowData iFirstRowAbove;
        private IRowData iLastRowAbove;
        private IRowData iAboveBorderRow;
        private bool isMovePriorityLow;
        private KwLayer layer;
        private List<IRowData> rowDatas;
        private ShapeEntryDirection entryDirection;
        /// <summary>
        /// These are the pending ranges for the two apply methods; each method empties its list
        /// when it is done, so a range is applied only once.
        /// </summary>
        private List<KACreateUtil.MoveRange> listMoveRanges;
        private List<KACreateUtil.MoveRange> listAdaptFrayedBorder;
        private readonly NeedleDataKind[] needleDataKinds;
        /// <summary>
        /// A range to move is recorded only when lastRowAbove is given and is not before
        /// firstRowAbove; a null lastRowAbove skips it, and a non-null one requires firstRowAbove
        /// to be non-null. The frayed-border range is picked up in every non-KW state.
        /// </summary>
        public void PickUpMoveTransferRanges(IStateDataBase srcState, IRowData firstRowAbove, IRowData lastRowAbove, IRowData iBorderRow,KAFormModAttrib.KAFormModSubAttrib kaFMS, KwLayer layer)
        {
            if (lastRowAbove != null && lastRowAbove.RowIndex >= firstRowAbove.RowIndex)
            {
                this.PickUpMoveTransferRange(srcState, firstRowAbove, lastRowAbove, iBorderRow, kaFMS, layer);
            }
            if (srcState.IsStateKw) // In Kw gibt es frayed Borders nicht mehr
                return;
            this.PickUpFrayedTransferRange(iBorderRow, kaFMS);
        }

        /// <summary>
        /// Applies every recorded move to each of its rows: it copies the needle range rackingStep
        /// needles further in the entry direction within the same row, then clears the needles left
        /// behind. With xBorder 20, areaWidth 5 and rackingStep 2, a move to the left copies 16..20
        /// to 14..18 and clears 19..20; a move to the right copies 20..24 to 22..26 and clears
        /// 20..21.
        /// </summary>
        public void MoveTransferInRange()
        {

            int xRightOrLeftBorder;
            int xBorderNext;
            int numberOfElementsNA;
            int numberOfElementsIBorderRow;
            foreach (KACreateUtil.MoveRange moveRange in this.listMoveRanges)
            {
                // The needle count comes from the first row of each range, so every recorded range
                // must hold at least one row; First throws on an empty list.
                numberOfElementsIBorderRow = moveRange.rowDatas.First<IRowData>().State.NrOfNeedles;
                foreach (IRowData rowData in moveRange.rowDatas)
                {
                    xRightOrLeftBorder = moveRange.xBorder;
                    xBorderNext = xRightOrLeftBorder + moveRange.rackingStep;
                    if (ShapeEntryDirection.ToLeft == moveRange.entryDirection)
                    {
                        xRightOrLeftBorder = moveRange.xBorder - moveRange.areaWidth + 1;
                        xBorderNext = xRightOrLeftBorder - moveRange.rackingStep;
                    }
                    // The count is clamped to the needles left from the source start: with 22
                    // needles and a source start of 20, only 2 needles move.
                    numberOfElementsNA = Math.Min(moveRange.areaWidth, numberOfElementsIBorderRow - xRightOrLeftBorder);

                    int segmentedRowsAmount = 0;
                    NeedleActionId[] naMemory;
                    rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out naMemory);
                    if (false /* other version: NeedleActionId.IgnoreSegmentedRows == naMemory[moveRange.xBorder] */)
                    {
                        if (ShapeEntryDirection.ToLeft == moveRange.entryDirection)
                        {
                            for (int j = moveRange.xBorder; 0 < j && moveRange.xBorder - moveRange.areaWidth < j; j--)
                            {
                                if (true /* other version: NeedleActionId.IgnoreSegmentedRows != naMemory[j] */)
                                    break;
                                segmentedRowsAmount++;
                            }
                        }
                        else
                        {
                            for (int j = moveRange.xBorder; j < moveRange.xBorder + moveRange.areaWidth && j < numberOfElementsIBorderRow; j++)
                            {
                                if (true /* other version: NeedleActionId.IgnoreSegmentedRows != naMemory[j] */)
                                    break;
                                segmentedRowsAmount++;
                            }
                        }
                        numberOfElementsNA = moveRange.areaWidth - segmentedRowsAmount;
                        xRightOrLeftBorder = moveRange.xBorder + segmentedRowsAmount;
                        xBorderNext = xRightOrLeftBorder + moveRange.rackingStep;
                        if (ShapeEntryDirection.ToLeft == moveRange.entryDirection) 
                        {
                            xRightOrLeftBorder = moveRange.xBorder - segmentedRowsAmount - numberOfElementsNA + 1;
                            xBorderNext = xRightOrLeftBorder - moveRange.rackingStep;
                        }
                        numberOfElementsNA = Math.Min(numberOfElementsNA, numberOfElementsIBorderRow - xRightOrLeftBorder);
                    }
                    
                    // Copy and clear use this instance's needleDataKinds, not those of the listed
                    // range, and the row is both source and target.
                    rowData.CopyNeedles(xRightOrLeftBorder, xBorderNext,numberOfElementsNA, needleDataKinds, ConsiderRacking.None, rowData);
                    // Clear the previous entry area
                    int xClearStart = xRightOrLeftBorder;
                    if (ShapeEntryDirection.ToLeft == moveRange.entryDirection)
                    {
                        // For a move to the left the vacated needles are at the top end of the old
                        // range, so clearing starts rackingStep - 1 needles below xBorder.
                        xClearStart = moveRange.xBorder - segmentedRowsAmount - moveRange.rackingStep + 1;
                    }
                    rowData.ClearNeedles(xClearStart, moveRange.rackingStep, false, this.needleDataKinds);
                }
            }
            this.listMoveRanges.Clear();
        }

        /// <summary>
        /// Works on the rows between each frayed-border insert row and its border row. It first
        /// collects the rows after iRowInsert, up to but not including iAboveBorderRow. It then
        /// turns each range into one needle span and groups the spans by row. Finally it walks each
        /// row's spans using writable front and rear needle actions, source needle and source row
        /// data.
        /// </summary>
        public void AdaptFrayedBorder()
        {
            if (!this.listAdaptFrayedBorder.Any<KACreateUtil.MoveRange>())
                return;

            int numberOfElementsNA;
            int numberOfElementsIBorderRow;

            //resolve destination row list for each moverange transfer
            foreach (KACreateUtil.MoveRange item in this.listAdaptFrayedBorder)
            {
                List<IRowData> rowDataList = new();
                IRowData rowFrom = item.iRowInsert;
                IRowData iRowDataAssignBorder = item.iAboveBorderRow;
                rowFrom = item.iRowInsert.State.GetNextRow(rowFrom);
                // The walk stops before the border row, or at the end of the state when GetNextRow
                // returns null; rows are gathered in state order.
                while (rowFrom.RowId != iRowDataAssignBorder.RowId)
                {
                    rowDataList.Add(rowFrom);
                    rowFrom = item.iRowInsert.State.GetNextRow(rowFrom);
                    if (rowFrom == null)
                        break;
                }
                item.rowDatas = rowDataList;
            }

            //calculate dictionary from destination row to transfer needle ranges

            Dictionary<IRowData, List<PhxSpan<int>>> dict2Adapt = new();
            foreach (KACreateUtil.MoveRange item in this.listAdaptFrayedBorder)
            {
                IRowData first = item.rowDatas.FirstOrDefault<IRowData>();
                if (first != null)
                {
                    numberOfElementsIBorderRow = first.State.NrOfNeedles;
                    // The span lies left of xBorder for ToRight and starts right after xBorder
                    // otherwise: xBorder 30 with areaWidth 4 gives needles 26..29 to the right and
                    // 31..34 to the left.
                    int xBorder = item.xBorder;
                    if (ShapeEntryDirection.ToRight == item.entryDirection)
                        xBorder -= item.areaWidth;
                    else
                        xBorder++;
                    // The count is clamped to the row's needle count; a span starting at or past
                    // the last needle gets a count of zero or less and is skipped by the Count
                    // check below.
                    numberOfElementsNA = Math.Min(item.areaWidth, numberOfElementsIBorderRow - xBorder);
                    PhxSpan<int> phxSpanTrg = new PhxSpan<int>()
                    {
                        Start = xBorder,
                        Count = numberOfElementsNA
                    };
                    foreach (IRowData iRowData in item.rowDatas)
                    {
                        if (dict2Adapt.TryGetValue(iRowData, out List<PhxSpan<int>> value))
                        {
                            value.Add(phxSpanTrg);
                        }
                        else
                        {
                            List<PhxSpan<int>> listSpanTrg = [];
                            listSpanTrg.Add(phxSpanTrg);
                            dict2Adapt.Add(iRowData, listSpanTrg);
                        }
                    }
                }
            }

            //do transfer adaptions for each involved row
            //consider move relevant needles
            foreach (KeyValuePair<IRowData, List<PhxSpan<int>>> keyValuePair in dict2Adapt)
            {
                IRowData key = keyValuePair.Key;
                INeedleDataNeedleActionFrontRw writeable1 = key.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                INeedleDataNeedleActionRearRw writeable2 = key.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                INeedleDataSourceNeedleRw writeable3 = key.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                INeedleDataSourceRowRw writeable4 = key.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                numberOfElementsIBorderRow = key.State.NrOfNeedles;
                foreach (PhxSpan<int> phxSpan in keyValuePair.Value)
                {
                    if (phxSpan.Count > 0)
                    {
                        // The source needle and source row just left and right of the span are
                        // read before the loop, with ushort.MaxValue and uint.MaxValue marking a
                        // side outside the row; for example, a span starting at needle 0 has no
                        // left neighbour.
                        ushort oldNnb = 0 <= phxSpan.Start - 1 ? writeable3[(int)phxSpan.Start - 1] : ushort.MaxValue;
                        // Casting -1 to uint yields uint.MaxValue, so a missing neighbour is
                        // marked the same way as in the ushort values.
                        uint oldTbf1 = (uint)(0 <= phxSpan.Start - 1 ? (int)writeable4[(int)phxSpan.Start - 1] : -1);
                        ushort oldNnb2 = phxSpan.Start + phxSpan.Count < numberOfElementsIBorderRow ? writeable3[(int)phxSpan.Start + phxSpan.Count] : ushort.MaxValue;
                        uint oldTbf2 = (uint)(phxSpan.Start + phxSpan.Count < numberOfElementsIBorderRow ? (int)writeable4[(int)phxSpan.Start + phxSpan.Count] : -1);
                        for (int i = (int)phxSpan.Start; i < (int)phxSpan.Start + (int)phxSpan.Count; ++i)
                        {
                            if (writeable1 != null && false /* other version: NeedleActionId.IgnoreSegmentedRows == writeable1[i] */)
                            {
                                writeable1[i] = NeedleActionId.Not;
                                if (ushort.MaxValue != oldNnb && uint.MaxValue != oldTbf1)
                                {
                                    writeable3[i] = oldNnb;
                                    writeable4[i] = oldTbf1;
                                }
                                else if (ushort.MaxValue != oldNnb2 && uint.MaxValue != oldTbf2)
                                {
                                    writeable3[i] = oldNnb2;
                                    writeable4[i] = oldTbf2;
                                }
                            }
                            if (writeable2 != null && false /* other version: NeedleActionId.IgnoreSegmentedRows == writeable2[i] */)
                            {
                                writeable2[i] = NeedleActionId.Not;
                                if (ushort.MaxValue != oldNnb && uint.MaxValue != oldTbf1)
                                {
                                    writeable3[i] = oldNnb;
                                    writeable4[i] = oldTbf1;
                                }
                                else if (ushort.MaxValue != oldNnb2 && uint.MaxValue != oldTbf2)
                                {
                                    writeable3[i] = oldNnb2;
                                    writeable4[i] = oldTbf2;
                                }
                            }
                        }
                    }
                }
            }

            this.listAdaptFrayedBorder.Clear();
        }
    }

    #endregion
}
