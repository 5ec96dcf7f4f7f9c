/*
 * Derives the design row of each visual row in a module from the technical rows beneath it.
 * Determine caches the module state and makes sure every visual row of every region starts with a
 * design row. For each design row it then picks a determining row: the first knit row, or else the
 * first non-design row. The front and rear needle actions of that row are packed into a 16-bit key
 * and looked up in static tables to get a symbol, and colors, stitch lengths, flags and range
 * marks are copied across. The helpers read the stateData field that Determine sets, so they only
 * work after Determine has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
    /// <summary>
    /// Klasse zum Ermitteln von Designsymbolen.
    /// </summary>
    internal class DetermineDesignSymbols : IDetermineDesignSymbols
    {
        #region Fields
        
        /// <summary>
        /// Module state cached by Determine on each call and read by every instance helper, so
        /// those helpers must not run before Determine has set it.
        /// </summary>
        private IModuleStateData stateData;

        /// <summary>
        /// Every ControlDataKind value except KwLayer, computed once. KwLayer is left out because
        /// Determine copies it to the design row separately, whether or not control data copying is
        /// on.
        /// </summary>
        private static readonly ControlDataKind[] CONTROLDATA_TO_COPY = Enum.GetValues(typeof(ControlDataKind))
            .OfType<ControlDataKind>()
            // other version: .Where(a => a != ControlDataKind.KnittingType1And2)
            // other version: .Where(a => a != ControlDataKind.KnittingTypes)
            // other version: .Where(a => a != ControlDataKind.TransferType)
            .Where(a => a != ControlDataKind.KwLayer)
            // other version: .Where(a => a != ControlDataKind.NeedleGap)
            .ToArray();

        /// <summary>
        /// Maps a pair of needle actions to a symbol. The key holds the front action byte in the
        /// high 8 bits and the rear action byte in the low 8 bits, built the same way in both
        /// symbol methods. Several keys share one symbol. The key 0b00000010_00000010 maps to
        /// symbol 0, which the symbol methods use to clear a needle's symbol. Every symbol here is
        /// 0, 133 or in 1800–2299, the range that the manual-symbol test recalculates.
        /// </summary>
        private static readonly Dictionary<ushort, SymbolId> DictionaryActionSymbol = new Dictionary<ushort, SymbolId>
        {
            { 0b10000100_10000011, (SymbolId)1800 },
            { 0b10000011_10000100, (SymbolId)1801 },
            { 0b10000100_00000001, (SymbolId)1800 },
            { 0b00000001_10000100, (SymbolId)1801 },
            { 0b10000101_10000011, (SymbolId)1802 },
            { 0b10000011_10000101, (SymbolId)1803 },
            { 0b10000101_00000001, (SymbolId)1802 },
            { 0b00000001_10000101, (SymbolId)1803 },
            { 0b10000000_10000011, (SymbolId)1804 },
            { 0b10000011_10000000, (SymbolId)1805 },
            { 0b10000000_00000001, (SymbolId)1804 },
            { 0b00000001_10000000, (SymbolId)1805 },
            { 0b10000001_10000011, (SymbolId)1806 },
            { 0b10000011_10000001, (SymbolId)1807 },
            { 0b10000001_00000001, (SymbolId)1806 },
            { 0b00000001_10000001, (SymbolId)1807 },
            { 0b10000000_10000000, (SymbolId)1808 },
            { 0b10000000_10000001, (SymbolId)1809 },
            { 0b10000001_10000000, (SymbolId)1810 },
            { 0b10000001_10000001, (SymbolId)1811 },
            { 0b00000001_10000110, (SymbolId)1812 },
            { 0b10000111_00000001, (SymbolId)1813 },
            { 0b10000011_10000110, (SymbolId)1812 },
            { 0b10000111_10000011, (SymbolId)1813 },
            { 0b10000110_10000110, (SymbolId)1812 },
            { 0b10000111_10000111, (SymbolId)1813 },
            { 0b10000011_10000011, (SymbolId)1814 },
            { 0b10000011_00000001, (SymbolId)1814 },
            { 0b00000001_10000011, (SymbolId)1814 },
            { 0b10001010_10000011, (SymbolId)1815 },
            { 0b10000011_10001010, (SymbolId)1816 },
            { 0b10001010_00000001, (SymbolId)1815 },
            { 0b00000001_10001010, (SymbolId)1816 },
            { 0b10000010_10000011, (SymbolId)1817 },
            { 0b10000011_10000010, (SymbolId)1818 },
            { 0b10000010_00000001, (SymbolId)1817 },
            { 0b00000001_10000010, (SymbolId)1818 },
            { 0b10001011_00000001, (SymbolId)1819 },
            { 0b00000001_10001011, (SymbolId)1820 },
            { 0b10001011_10000011, (SymbolId)1819 },
            { 0b10000011_10001011, (SymbolId)1820 },
            { 0b10000000_10000100, (SymbolId)1821 },
            { 0b10000100_10000000, (SymbolId)1822 },
            { 0b10001011_10000000, (SymbolId)1821 },
            { 0b10000000_10001011, (SymbolId)1822 },
            { 0b10001011_10000100, (SymbolId)1821 },
            { 0b10000100_10001011, (SymbolId)1822 },
            { 0b10000000_10000101, (SymbolId)1823 },
            { 0b10000101_10000000, (SymbolId)1824 },
            { 0b10001011_10000001, (SymbolId)1823 },
            { 0b10000001_10001011, (SymbolId)1824 },
            { 0b10001011_10000101, (SymbolId)1823 },
            { 0b10000101_10001011, (SymbolId)1824 },
            { 0b10001000_10000011, (SymbolId)1853 },
            { 0b10000011_10001000, (SymbolId)1854 },
            { 0b10001100_10000011, (SymbolId)1869 },
            { 0b10000011_10001100, (SymbolId)1870 },
            { 0b10001001_10000011, (SymbolId)1855 },
            { 0b10000011_10001001, (SymbolId)1856 },
            { 0b00000001_00000001, (SymbolId)2000 },
            { 0b00100001_00000001, (SymbolId)2013 },
            { 0b00000001_00100001, (SymbolId)2014 },
            { 0b00100001_00100001, (SymbolId)2015 },
            { 0b00100010_00000001, (SymbolId)2021 },
            { 0b00000001_00100010, (SymbolId)2022 },
            { 0b00100010_00100010, (SymbolId)2023 },
            { 0b00100000_00000001, (SymbolId)2016 },
            { 0b00000001_00100000, (SymbolId)2017 },
            { 0b00100000_00100000, (SymbolId)2018 },
            { 0b00100001_00100000, (SymbolId)2019 },
            { 0b00100000_00100001, (SymbolId)2020 },
            { 0b01000000_00000001, (SymbolId)2001 },
            { 0b00000001_01000000, (SymbolId)2002 },
            { 0b01000011_00000001, (SymbolId)2003 },
            { 0b00000001_01000011, (SymbolId)2004 },
            { 0b00000010_00000010, (SymbolId)0 },
            { 0b01000001_00000001, (SymbolId)2005 },
            { 0b01000100_00000001, (SymbolId)2007 },
            { 0b01000010_00000001, (SymbolId)2009 },
            { 0b01000101_00000001, (SymbolId)2011 },
            { 0b00000001_01000001, (SymbolId)2006 },
            { 0b00000001_01000100, (SymbolId)2008 },
            { 0b00000001_01000010, (SymbolId)2010 },
            { 0b00000001_01000101, (SymbolId)2012 },
            { 0b00000100_00000100, (SymbolId)133 },
        };

        /// <summary>
        /// Same key layout as DictionaryActionSymbol, but consulted first. It is used only when the
        /// row after the determining row is a cast-off loop sink row of the same visual row and
        /// that next row casts off on the front bed at the needle. A key missing here falls through
        /// to the rear cast-off table and then to the main table.
        /// </summary>
        private static readonly Dictionary<ushort, SymbolId> DictionaryFrontCastOffActionSymbol = new Dictionary<ushort, SymbolId>
        {
            { 0b10000000_10000000, (SymbolId)1865 },
            { 0b10000000_10000100, (SymbolId)1866 },
            { 0b10001011_10000000, (SymbolId)1866 },
            { 0b10000000_00000001, (SymbolId)1867 },
            { 0b10000000_10000011, (SymbolId)1867 },
            { 0b10000100_00000001, (SymbolId)1867 },
            { 0b10000100_10000011, (SymbolId)1867 },
        };

        /// <summary>
        /// Rear-bed counterpart of DictionaryFrontCastOffActionSymbol, checked after it when the
        /// next row casts off on the rear bed. When both beds cast off, a hit in the front table
        /// wins, because it ends that needle's processing with continue.
        /// </summary>
        private static readonly Dictionary<ushort, SymbolId> DictionaryRearCastOffActionSymbol = new Dictionary<ushort, SymbolId>
        {
            { 0b10000000_10000000, (SymbolId)1863 },
            { 0b10000100_10000000, (SymbolId)1864 },
            { 0b10000000_10001011, (SymbolId)1864 },
            { 0b00000001_10000000, (SymbolId)1868 },
            { 0b10000011_10000000, (SymbolId)1868 },
            { 0b00000001_10000100, (SymbolId)1868 },
            { 0b10000011_10000100, (SymbolId)1868 },
        };

        /// <summary>
        /// Swaps each of the four crossing symbols with its partner in both directions (2104 with
        /// 2105, 2106 with 2107), so applying it twice gives back the original symbol.
        /// </summary>
        private static readonly Dictionary<SymbolId, SymbolId> layerL1OpticDictionary = new Dictionary<SymbolId, SymbolId>
        {
            { (SymbolId)2106, (SymbolId)2107 },
            { (SymbolId)2104, (SymbolId)2105 },
            { (SymbolId)2107, (SymbolId)2106 },
            { (SymbolId)2105, (SymbolId)2104 },
        };

        /// <summary>
        /// Bed a traced needle's loop was last delivered to; None means no transfer has moved it
        /// yet.
        /// </summary>
        private enum Bed
        {
            None,
            Front,
            Rear,
        }

        #endregion Fields

        #region Properties

        /// <inheritdoc />
        public IModuleData Module { get; set; }

        #endregion Properties

        #region Methods
        /// <inheritdoc />
        public void Determine(bool overwriteManual, bool copyControlData = false)
        {
            // With no module there is nothing to determine, and stateData keeps whatever the
            // previous call stored.
            if (Module is null)
            {
                return;
            }

            // Must be cached before any helper runs, since the symbol, needle-data and crossing
            // methods read it through the field.
            stateData = Module.StateData;

            // Alignment mode applies to a grouping module where some row has a non-zero
            // range mark. In this mode each needle takes its symbol and data from the first
            // technical row that decides it, instead of from one determining row.
            var isModuleWithAlignmentPoints = stateData.Rows.Any(a => a.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).Occurrences.Any(b => (byte)b != 0))
                                              && false /* other version: Module.ModuleType == ModuleTypes.Grouping */;

            // Visual row numbers of keep-edge modules are refreshed first, because the design row
            // insertion and GetRowsOfVisualRow below rely on them.
            // other version: if (Module is IRegionizedModuleData rm && rm.ModuleType == ModuleTypes.KeepEdge)
            // {
            //     DependencyInjectionFactory.GetInstance<IKEInsert>()?.UpdateVisualRowNumbers(stateData);
            // }

            var isRowTypeWithCopyControlData = false /* other version: stateData.Module.ModuleType == ModuleTypes.Feeds
                                               || stateData.Module.ModuleType == ModuleTypes.Grouping
                                               || stateData.Module.ModuleType == ModuleTypes.Latch
                                               || stateData.Module.ModuleType == ModuleTypes.KeepEdge */;

            // Control data is copied only when the caller asks for it and the module's row type
            // allows it.
            var isRowCopyControlData = copyControlData && isRowTypeWithCopyControlData;
            // Nothing to do when the module neither calculates symbols automatically nor needs
            // control data copied.
            if (!Module.HasAutomaticDesignSymbolsCaculation && !isRowCopyControlData)
            {
                return;
            }

            if (Module.HasAutomaticDesignSymbolsCaculation)
            {
                /// (WI 613)
                /// Inserts a design row for each visual row whose first row is not a design row.
                var emptyRowIdToRemoveList = new List<uint>();
                // Start values that the first row is compared against. A row opens a new group
                // when its visual row number or its region/single-pattern key differs from those
                // of the previous group.
                var lastVisualRowNumber = -1;
                var lastRegionOrSingelPatternKey = Key16.Empty;
                // Scans rows in index order; a group is a run of consecutive rows sharing both
                // visual row number and region key. Example: rows with visual numbers 0, 0, 1, 1
                // in one region form groups starting at indices 0 and 2. If row 2 is not a design
                // row, its RowId is recorded.
                for (var rowIndex = 0; rowIndex < stateData.NrOfRows; rowIndex++)
                {
                    var rowData = stateData.GetRowByIndex(rowIndex);
                    var visualRowNumber = rowData.VisualRowNumber;
                    var regionOrSingelPatternKey = rowData.RegionOrSinglePatternKey;
                    if (visualRowNumber != lastVisualRowNumber || regionOrSingelPatternKey.Key != lastRegionOrSingelPatternKey.Key)
                    {
                        if (!rowData.IsDesignRow)
                        {
                            // The RowId rather than the index is stored, because every insertion
                            // below shifts the indices of all later rows.
                            emptyRowIdToRemoveList.Add(rowData.RowId);
                        }

                        lastVisualRowNumber = visualRowNumber;
                        lastRegionOrSingelPatternKey = regionOrSingelPatternKey;
                    }
                }

                foreach (var emptyRowId in emptyRowIdToRemoveList)
                {
                    // Looks the row up again by id to get its current index after the earlier
                    // insertions of this loop.
                    var emptyRowData = stateData.GetRowByUid(emptyRowId);
                    // Inserts one row directly in front of the group's first row, so the new row
                    // becomes the first of that visual row. The first element of the returned list
                    // is the inserted row, and it is flagged as a design row.
                    var designRowList = stateData.InsertRows(emptyRowData.RowIndex, 1, false, false, false);
                    designRowList[0].IsDesignRow = true;
                }

                // Called once, after the loop has finished inserting and before the design rows
                // are walked below.
                stateData.EnableUpdateRowNumbers();
            }

            // Each design row is handled on its own against the rows of its visual row.
            foreach (var designRow in stateData.DesignRows)
            {
                var stateDataDesignRow = stateData.GetRegionByRowIndex(designRow.RowIndex);
                // The needle count of the design row's region bounds the loops here and in
                // DeleteNeedleActions. The symbol and needle-data methods instead loop over all
                // needles of the module (stateData.NrOfNeedles).
                var amountNeedles = stateData.GetWidthOfRegion(stateDataDesignRow);
                var rowsOfDesignRow = stateData.GetRowsOfVisualRow(designRow.VisualRowNumber).ToList();
                // Preference order for the determining row: the first non-design knit row of the
                // visual row, else the first non-design row of any kind. The result is null when
                // the visual row holds only design rows.
                var knitRow = rowsOfDesignRow.FirstOrDefault(r => !r.IsDesignRow && r.IsKnitRow);

                var determineRowData = knitRow ?? rowsOfDesignRow.FirstOrDefault(r => !r.IsDesignRow);

                if (determineRowData is null)
                {
                    /// (#8951) There are modules with no data rows. Here it is only necessary to delete the transfers. So that no transferswitches remain.
                    var designRowsNeedleActionFrontReadOnly = designRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var designRowsNeedleActionRearReadOnly = designRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                    var designRowsNeedleActionFront = designRowsNeedleActionFrontReadOnly.GetWriteable();
                    var designRowsNeedleActionRear = designRowsNeedleActionRearReadOnly.GetWriteable();
                    // The raw symbol buffer is indexed directly, so it must hold at least
                    // amountNeedles entries for the loop below.
                    designRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolIdArray);

                    for (var nri = 0; nri < amountNeedles; nri++)
                    {
                        // Only needles that carry a symbol get their front and rear actions reset
                        // to Not; needles without a symbol keep their actions.
                        if (symbolIdArray[nri] != SymbolId.None)
                        {
                            designRowsNeedleActionFront[nri] = NeedleActionId.Not;
                            designRowsNeedleActionRear[nri] = NeedleActionId.Not;
                        }
                    }

                    // Both writable buffers are stored back even if no needle changed.
                    designRow.Set(NeedleDataKind.NeedleActionFront, designRowsNeedleActionFront);
                    designRow.Set(NeedleDataKind.NeedleActionRear, designRowsNeedleActionRear);
                }
                else
                {
                    // Clears every non-Stitch action on the design row before the symbols are
                    // recomputed, so only Stitch actions from earlier runs reach the symbol pass.
                    DeleteNeedleActions(designRow, amountNeedles);
                    // Transfer rows that come after the knit row within the same visual row.
                    // Without a knit row the list is empty and the crossing step below is skipped.
                    var transferTypeRows = knitRow is not null
                                               ? rowsOfDesignRow.Where(a => a.IsTransferRow && a.RowIndex > knitRow.RowIndex).ToList()
                                               : new List<IRowData>();

                    if (isModuleWithAlignmentPoints)
                    {
                        // In alignment mode each needle takes its values from the first technical
                        // row that decides it, so no single determining row is passed.
                        SetDesignSymbolsByFirstKnittingRowOfNeedle(overwriteManual, designRow);
                        SetNeedleDataInRowByFirstKnittingRowOfNeedle(overwriteManual, designRow);
                    }
                    else
                    {
                        // Symbols are set before the needle data, and both read the same
                        // determining row.
                        SetDesignSymbols(overwriteManual, determineRowData, designRow);
                        SetNeedleDataInRow(overwriteManual, determineRowData, designRow);
                    }

                    if (isRowCopyControlData)
                    {
                        // Copies or removes every kind in CONTROLDATA_TO_COPY so the design row
                        // mirrors the determining row's control data.
                        SetControlDataInRow(determineRowData, designRow);
                    }

                    // KwLayer is copied on every run, independent of the control-data flag,
                    // because it is excluded from CONTROLDATA_TO_COPY.
                    designRow.Set(ControlDataKind.KwLayer, determineRowData.GetOrDefault(ControlDataKind.KwLayer).GetWriteable());

                    if (false /* other version: Module.ModuleType == ModuleTypes.Feeds */ && transferTypeRows.Count != 0)
                    {
                        // A move transfer is one where some transfer row has a non-zero rear
                        // racking value; only then are needles traced and crossing symbols
                        // written.
                        var isTransferDirectionMove = transferTypeRows.Any(tr => tr.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value != 0);
                        if (isTransferDirectionMove)
                        {
                            // Traces are computed over all rows of the visual row, not only
                            // transferTypeRows, and cover the region's needle count.
                            var rackingTransferList = GetRackingTransferNeedleTraces(amountNeedles, rowsOfDesignRow);
                            var groupList = GetRackingGroupes(rackingTransferList);

                            SetCrossingDesignSymbols(groupList, overwriteManual, designRow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the symbol and the front and rear design actions of each needle from one
        /// determining row. A symbol already on the determining row takes priority (check 1).
        /// Otherwise the packed action pair is looked up: first in the cast-off tables when the
        /// next row casts off in the same visual row, then in DictionaryActionSymbol (check 2). All
        /// four buffers are written back at the end.
        /// </summary>
        private void SetDesignSymbols(bool overwriteManual, IRowData determineRowData, IRowData designRow)
        {
            bool isGroupingModule = designRow.State is IModuleStateData moduleStateData && false /* other version: moduleStateData.Module.ModuleType == ModuleTypes.Grouping */;

            var knittingNeedleActionFrontReadOnly = determineRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
            var knittingNeedleActionRearReadOnly = determineRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
            var designRowSymbolIdWriteable = designRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            var designRowNeedleActionFrontWriteable = designRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var designRowNeedleActionRearWriteable = designRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var designRowRangeMarksReadOnly = designRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
            var designRowRangeMarksWriteable = designRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
            var designRowSelectionReadOnly = designRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
            var rowDetermineSymbolIdReadOnly = determineRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
            // The row after the determining row. When it is a cast-off loop sink row of the same
            // visual row, the cast-off tables take part in the lookup.
            var rowDetermineClosened = stateData.GetNextRow(determineRowData);
            var rowDetermineClosenedNARWriteable = rowDetermineClosened?.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
            var rowDetermineClosenedNAFWriteable = rowDetermineClosened?.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);

            // False when there is no next row, so the null-conditional buffers above are only
            // indexed when that row exists.
            var isRowDetermineClosedAndVisualRowNumberIsEqual = rowDetermineClosened is not null && rowDetermineClosened.IsCastOffLoopSinkRow && rowDetermineClosened.VisualRowNumber == determineRowData.VisualRowNumber;
            var nrOfNeedles = stateData.NrOfNeedles;

            for (var needleIndex = 0; needleIndex < nrOfNeedles; needleIndex++)
            {
                // Range marks are copied unchanged for every needle, including the needles skipped
                // below, so writing them back at the end leaves them as they were.
                designRowRangeMarksWriteable[needleIndex] = designRowRangeMarksReadOnly[needleIndex];

                // With overwriteManual only selected needles are recalculated. A needle is skipped
                // unless its column, the whole design row or its own selection cell is selected; a
                // skipped needle keeps its symbol and actions.
                if (overwriteManual)
                {
                    if (!stateData.GetColumnByIndex(needleIndex).IsColumnSelected
                        && !designRow.IsRowSelected
                        && designRowSelectionReadOnly[needleIndex] == 0)
                    {
                        continue;
                    }
                }
                else if (designRowSymbolIdWriteable[needleIndex] != 0 && designRowSymbolIdWriteable[needleIndex] != (SymbolId)133 &&
                         (designRowSymbolIdWriteable[needleIndex] < (SymbolId)1800 || designRowSymbolIdWriteable[needleIndex] > (SymbolId)2299))
                {
                    // Without overwriteManual, a needle whose symbol is set and is neither 133 nor
                    // in 1800–2299 counts as manual. It keeps its symbol and its design actions
                    // are reset to Not. All symbols from the tables here are 0, 133 or within that
                    // range, so they are recalculated; for example, 2420 is kept while 1805 is
                    // replaced.
                    designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Not;
                    designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Not;
                    continue;
                }

                // 1. Prüfung WI3861
                if (rowDetermineSymbolIdReadOnly[needleIndex] != 0)
                {
                    // Check 1: the determining row already carries a symbol. For 2420 or 2422,
                    // both design actions become Stitch and the symbol is cleared through the
                    // 0-valued table entry. Any other symbol leaves the needle as it was, apart
                    // from the grouping case below.
                    if (rowDetermineSymbolIdReadOnly[needleIndex] == (SymbolId)2420
                        || rowDetermineSymbolIdReadOnly[needleIndex] == (SymbolId)2422)
                    {
                        designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Stitch;
                        designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Stitch;
                        designRowSymbolIdWriteable[needleIndex] = DictionaryActionSymbol[0b00000010_00000010];
                    }

                    if (isGroupingModule && rowDetermineSymbolIdReadOnly[needleIndex] == (SymbolId)2536)
                    {
                        // The determining row's own symbol is copied unchanged.
                        designRowSymbolIdWriteable[needleIndex] = rowDetermineSymbolIdReadOnly[needleIndex];
                    }
                }

                // 2. Prüfung 
                else
                {
                    // Check 2: a Stitch on the determining row is first copied to the matching
                    // design action. It is reset again below if the needle ends up with a symbol.
                    if (knittingNeedleActionFrontReadOnly[needleIndex] == NeedleActionId.Stitch)
                    {
                        designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Stitch;
                    }

                    if (knittingNeedleActionRearReadOnly[needleIndex] == NeedleActionId.Stitch)
                    {
                        designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Stitch;
                    }

                    // Packs the front action into the high byte and the rear action into the low
                    // byte, matching the table keys. Example: front byte 0b10000100 and rear byte
                    // 0b10000011 give 0b10000100_10000011, which DictionaryActionSymbol maps to
                    // 1800.
                    var combinationOfActions = (ushort)((byte)knittingNeedleActionFrontReadOnly[needleIndex] << 8
                                                        | (byte)knittingNeedleActionRearReadOnly[needleIndex]);

                    // WI 655132
                    if (isRowDetermineClosedAndVisualRowNumberIsEqual)
                    {
                        // The next row casts off on the front bed at this needle. A key found in
                        // the front cast-off table sets the symbol, and continue skips both the
                        // main table and the action reset below, so any Stitch actions copied
                        // above remain.
                        if (rowDetermineClosenedNAFWriteable[needleIndex] == NeedleActionId.CastOff
                            || (false /* other version: rowDetermineClosenedNAFWriteable[needleIndex] == NeedleActionId.KnitCastOff */ && rowDetermineClosenedNARWriteable[needleIndex] != NeedleActionId.CastOff))
                        {
                            if (DictionaryFrontCastOffActionSymbol.ContainsKey(combinationOfActions))
                            {
                                designRowSymbolIdWriteable[needleIndex] = DictionaryFrontCastOffActionSymbol[combinationOfActions];
                                continue;
                            }
                        }

                        // The rear cast-off table is tried only when the front branch did not
                        // match.
                        if (rowDetermineClosenedNARWriteable[needleIndex] == NeedleActionId.CastOff
                            || (false /* other version: rowDetermineClosenedNARWriteable[needleIndex] == NeedleActionId.KnitCastOff */ && rowDetermineClosenedNAFWriteable[needleIndex] != NeedleActionId.CastOff))
                        {
                            if (DictionaryRearCastOffActionSymbol.ContainsKey(combinationOfActions))
                            {
                                designRowSymbolIdWriteable[needleIndex] = DictionaryRearCastOffActionSymbol[combinationOfActions];
                                continue;
                            }
                        }
                    }

                    // A pair missing from the table leaves the previous symbol in place rather
                    // than clearing it.
                    if (DictionaryActionSymbol.ContainsKey(combinationOfActions))
                    {
                        designRowSymbolIdWriteable[needleIndex] = DictionaryActionSymbol[combinationOfActions];
                    }

                    // Design actions are reset to Not wherever a symbol is set, so Stitch actions
                    // remain only on needles without a symbol.
                    if (designRowSymbolIdWriteable[needleIndex] != 0)
                    {
                        designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Not;
                        designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Not;
                    }
                }
            }

            // All four buffers are written back in full, whether or not any needle changed.
            designRow.Set(NeedleDataKind.SymbolId, designRowSymbolIdWriteable);
            designRow.Set(NeedleDataKind.NeedleActionFront, designRowNeedleActionFrontWriteable);
            designRow.Set(NeedleDataKind.NeedleActionRear, designRowNeedleActionRearWriteable);
            designRow.Set(NeedleDataKind.NeedleRangeMarks, designRowRangeMarksWriteable);
        }

        /// <summary>
        /// Setzt NeedleData in der Designreihe.
        /// </summary>
        private void SetNeedleDataInRow(bool overwriteManual, IRowData determineRowData, IRowData designRow)
        {
            // With overwriteManual only symbols and actions are recalculated; colors, stitch
            // lengths, flags, range marks and system modifications stay as they are.
            if (overwriteManual)
            {
                return;
            }

            var knittingNeedleActionFrontReadOnly = determineRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
            var knittingNeedleActionRearReadOnly = determineRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
            var knittingColorIndexFrontReadOnly = determineRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            var knittingColorIndexRearReadOnly = determineRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
            var knittingStitchLengthIndexFrontReadOnly = determineRowData.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
            var knittingStitchLengthIndexRearReadOnly = determineRowData.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
            var knittingFormFlagsReadOnly = determineRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
            var knittingFormFlagsL1ReadOnly = determineRowData.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
            var knittingRangeMarksReadOnly = determineRowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
            var knittingSystemModificationFrontReadOnly = determineRowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
            var knittingSystemModificationRearReadOnly = determineRowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);

            var designRowColorIndexFrontWriteable = designRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var designRowColorIndexRearWriteable = designRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var designRowStitchLengthIndexFrontWriteable = designRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            var designRowStitchLengthIndexRearWriteable = designRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
            var designRowFormFlagsWriteable = designRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var designRowFormFlagsL1Writeable = designRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
            var designRowRangeMarksWriteable = designRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
            var designRowSystemModificationFrontWriteable = designRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
            var designRowSystemModificationRearWriteable = designRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

            // Loops over every needle of the module, not just the region width used in Determine.
            var nrOfNeedles = stateData.NrOfNeedles;
            for (var needleIndex = 0; needleIndex < nrOfNeedles; needleIndex++)
            {
                // A needle counts when at least one bed does something other than Float. Needles
                // floating on both beds keep the design row's old values.
                if (knittingNeedleActionFrontReadOnly[needleIndex] != NeedleActionId.Float
                    || knittingNeedleActionRearReadOnly[needleIndex] != NeedleActionId.Float)
                {
                    // WI 8797
                    if (knittingColorIndexFrontReadOnly[needleIndex].GetTableColorType() != TableColorTypes.DefinitionColor)
                    {
                        designRowColorIndexFrontWriteable[needleIndex] = knittingColorIndexFrontReadOnly[needleIndex];
                    }

                    if (knittingColorIndexRearReadOnly[needleIndex].GetTableColorType() != TableColorTypes.DefinitionColor)
                    {
                        designRowColorIndexRearWriteable[needleIndex] = knittingColorIndexRearReadOnly[needleIndex];
                    }

                    designRowStitchLengthIndexFrontWriteable[needleIndex] = knittingStitchLengthIndexFrontReadOnly[needleIndex];
                    designRowStitchLengthIndexRearWriteable[needleIndex] = knittingStitchLengthIndexRearReadOnly[needleIndex];
                    designRowFormFlagsWriteable[needleIndex] = knittingFormFlagsReadOnly[needleIndex];
                    designRowFormFlagsL1Writeable[needleIndex] = knittingFormFlagsL1ReadOnly[needleIndex];
                    // Range marks come from the determining row here, replacing the values
                    // SetDesignSymbols wrote back.
                    designRowRangeMarksWriteable[needleIndex] = knittingRangeMarksReadOnly[needleIndex];
                    designRowSystemModificationFrontWriteable[needleIndex] = knittingSystemModificationFrontReadOnly[needleIndex];
                    designRowSystemModificationRearWriteable[needleIndex] = knittingSystemModificationRearReadOnly[needleIndex];
                }
            }

            // Each buffer is written back only when its IsModified flag is set, so kinds no needle
            // touched are not rewritten on the row.
            if (designRowColorIndexFrontWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.ColorIndexFront, designRowColorIndexFrontWriteable);
            }

            if (designRowColorIndexRearWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.ColorIndexRear, designRowColorIndexRearWriteable);
            }

            if (designRowStitchLengthIndexFrontWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.StitchLengthIndexFront, designRowStitchLengthIndexFrontWriteable);
            }

            if (designRowStitchLengthIndexRearWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.StitchLengthIndexRear, designRowStitchLengthIndexRearWriteable);
            }

            if (designRowFormFlagsWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.FormFlags, designRowFormFlagsWriteable);
            }

            if (designRowFormFlagsL1Writeable.IsModified)
            {
                designRow.Set(NeedleDataKind.FormFlagsL1, designRowFormFlagsL1Writeable);
            }

            if (designRowRangeMarksWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.NeedleRangeMarks, designRowRangeMarksWriteable);
            }

            if (designRowSystemModificationFrontWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.SystemModificationFront, designRowSystemModificationFrontWriteable);
            }

            if (designRowSystemModificationRearWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.SystemModificationRear, designRowSystemModificationRearWriteable);
            }
        }

        /// <summary>
        /// Alignment-mode variant of SetDesignSymbols. Instead of one determining row, it walks the
        /// technical rows of the visual row in order, and each needle takes its symbol from the
        /// first row that settles it. needleWriteStatus marks settled needles. A needle is settled
        /// when a rule leaves it with a symbol other than 2000, so a needle resolving to 2000 stays
        /// open and a later row may overwrite it.
        /// </summary>
        private void SetDesignSymbolsByFirstKnittingRowOfNeedle(bool overwriteManual, IRowData designRow)
        {
            var rowDataOfDesign = designRow.State.GetRowsOfVisualRow(designRow.VisualRowNumber).Where(a => a.IsTechnicalRow).ToArray();
            // Sized by the module's needle count; true marks a needle that no later row may
            // change.
            var needleWriteStatus = new bool[designRow.State.NrOfNeedles];
            bool isGroupingModule = designRow.State is IModuleStateData moduleStateData && false /* other version: moduleStateData.Module.ModuleType == ModuleTypes.Grouping */;

            var designRowSymbolIdWriteableNext = designRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            var designRowNeedleActionFrontWriteable = designRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var designRowNeedleActionRearWriteable = designRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var designRowRangeMarksReadOnly = designRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
            var designRowRangeMarksWriteableNext = designRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
            var designRowSelectionReadOnly = designRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);

            for (ushort ri = 0; ri < rowDataOfDesign.Length; ri++)
            {
                var knittingRowData = rowDataOfDesign[ri];
                var knittingNeedleActionFrontReadOnly = knittingRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
                var knittingNeedleActionRearReadOnly = knittingRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
                var rowDetermineSymbolIdReadOnly = knittingRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                // Same cast-off look-ahead as in SetDesignSymbols, evaluated for each technical
                // row.
                var rowDetermineClosened = stateData.GetNextRow(knittingRowData);
                var rowDetermineClosenedNARWriteable = rowDetermineClosened?.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
                var rowDetermineClosenedNAFWriteable = rowDetermineClosened?.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
                var isRowDetermineClosedAndVisualRowNumberIsEqual = rowDetermineClosened is not null && rowDetermineClosened.IsCastOffLoopSinkRow && rowDetermineClosened.VisualRowNumber == knittingRowData.VisualRowNumber;
                // Computed before this row's needles are processed, so the loop stops at the first
                // row that finds every needle settled. A needle that is never settled makes every
                // row run.
                var isAllNeedleBooleanWriteableTrue = !needleWriteStatus.Any(a => a == false);

                if (isAllNeedleBooleanWriteableTrue)
                {
                    break;
                }

                for (var needleIndex = 0; needleIndex < stateData.NrOfNeedles; needleIndex++)
                {
                    if (needleWriteStatus[needleIndex])
                    {
                        continue;
                    }

                    // Range marks are copied onto themselves only for open needles; settled
                    // needles were handled in an earlier row.
                    designRowRangeMarksWriteableNext[needleIndex] = designRowRangeMarksReadOnly[needleIndex];

                    if (overwriteManual)
                    {
                        // Needles skipped here, or treated as manual below, are never marked
                        // settled, so they are revisited on every technical row.
                        if (!stateData.GetColumnByIndex(needleIndex).IsColumnSelected
                            && !designRow.IsRowSelected
                            && designRowSelectionReadOnly[needleIndex] == 0)
                        {
                            continue;
                        }
                    }
                    else if (designRowSymbolIdWriteableNext[needleIndex] != 0 && designRowSymbolIdWriteableNext[needleIndex] != (SymbolId)133 &&
                             (designRowSymbolIdWriteableNext[needleIndex] < (SymbolId)1800 || designRowSymbolIdWriteableNext[needleIndex] > (SymbolId)2299))
                    {
                        // The manual test reads the working buffer, which already holds symbols
                        // written by earlier rows. A 2000 from an earlier row lies in the
                        // automatic range and is therefore recalculated.
                        designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Not;
                        designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Not;
                        continue;
                    }

                    // 1. Prüfung
                    if (rowDetermineSymbolIdReadOnly[needleIndex] != 0)
                    {
                        if (rowDetermineSymbolIdReadOnly[needleIndex] == (SymbolId)2420
                            || rowDetermineSymbolIdReadOnly[needleIndex] == (SymbolId)2422)
                        {
                            designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Stitch;
                            designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Stitch;
                            // The 0-valued table entry clears the symbol. Since 0 differs from
                            // 2000, the needle is settled.
                            designRowSymbolIdWriteableNext[needleIndex] = DictionaryActionSymbol[0b00000010_00000010];

                            if (designRowSymbolIdWriteableNext[needleIndex] != (SymbolId)2000)
                            {
                                needleWriteStatus[needleIndex] = true;
                            }
                        }

                        // Any other symbol on the technical row leaves the needle open, so a later
                        // row can still decide it.
                        if (isGroupingModule && rowDetermineSymbolIdReadOnly[needleIndex] == (SymbolId)2536)
                        {
                            designRowSymbolIdWriteableNext[needleIndex] = rowDetermineSymbolIdReadOnly[needleIndex];
                            if (designRowSymbolIdWriteableNext[needleIndex] != (SymbolId)2000)
                            {
                                needleWriteStatus[needleIndex] = true;
                            }

                        }
                        // 2. Prüfung
                    }
                    else
                    {
                        if (knittingNeedleActionFrontReadOnly[needleIndex] == NeedleActionId.Stitch)
                        {
                            designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Stitch;
                        }

                        if (knittingNeedleActionRearReadOnly[needleIndex] == NeedleActionId.Stitch)
                        {
                            designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Stitch;
                        }

                        var combinationOfActions = (ushort)((byte)knittingNeedleActionFrontReadOnly[needleIndex] << 8
                                                            | (byte)knittingNeedleActionRearReadOnly[needleIndex]);

                        // WI 655132
                        if (isRowDetermineClosedAndVisualRowNumberIsEqual)
                        {
                            if (rowDetermineClosenedNAFWriteable[needleIndex] == NeedleActionId.CastOff
                                || (false /* other version: rowDetermineClosenedNAFWriteable[needleIndex] == NeedleActionId.KnitCastOff */ && rowDetermineClosenedNARWriteable[needleIndex] != NeedleActionId.CastOff))
                            {
                                if (DictionaryFrontCastOffActionSymbol.ContainsKey(combinationOfActions))
                                {
                                    // Same front cast-off rule as in SetDesignSymbols; the needle
                                    // is settled unless the table gave 2000.
                                    designRowSymbolIdWriteableNext[needleIndex] = DictionaryFrontCastOffActionSymbol[combinationOfActions];

                                    if (designRowSymbolIdWriteableNext[needleIndex] != (SymbolId)2000)
                                    {
                                        needleWriteStatus[needleIndex] = true;
                                    }

                                    continue;
                                }
                            }

                            if (rowDetermineClosenedNARWriteable[needleIndex] == NeedleActionId.CastOff
                                || (false /* other version: rowDetermineClosenedNARWriteable[needleIndex] == NeedleActionId.KnitCastOff */ && rowDetermineClosenedNAFWriteable[needleIndex] != NeedleActionId.CastOff))
                            {
                                if (DictionaryRearCastOffActionSymbol.ContainsKey(combinationOfActions))
                                {
                                    // Same rear cast-off rule; the needle is settled unless the
                                    // table gave 2000.
                                    designRowSymbolIdWriteableNext[needleIndex] = DictionaryRearCastOffActionSymbol[combinationOfActions];

                                    if (designRowSymbolIdWriteableNext[needleIndex] != (SymbolId)2000)
                                    {
                                        needleWriteStatus[needleIndex] = true;
                                    }
                                    continue;

                                }
                            }
                        }

                        // Example: a needle whose first row packs to 0b00000001_00000001 gets 2000
                        // and stays open. If the second row packs to 0b10000000_10000000, the
                        // needle becomes 1808 and is settled.
                        if (DictionaryActionSymbol.ContainsKey(combinationOfActions))
                        {
                            designRowSymbolIdWriteableNext[needleIndex] = DictionaryActionSymbol[combinationOfActions];
                        }

                        if (designRowSymbolIdWriteableNext[needleIndex] != 0)
                        {
                            designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Not;
                            designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Not;
                        }

                        // The needle is settled even when no table entry matched, as long as its
                        // symbol is not 2000; a symbol left at 0 therefore settles it at that row.
                        if (designRowSymbolIdWriteableNext[needleIndex] != (SymbolId)2000)
                        {
                            needleWriteStatus[needleIndex] = true;
                        }

                    }
                }
            }

            designRow.Set(NeedleDataKind.SymbolId, designRowSymbolIdWriteableNext);
            designRow.Set(NeedleDataKind.NeedleActionFront, designRowNeedleActionFrontWriteable);
            designRow.Set(NeedleDataKind.NeedleActionRear, designRowNeedleActionRearWriteable);
            designRow.Set(NeedleDataKind.NeedleRangeMarks, designRowRangeMarksWriteableNext);
        }

        /// <summary>
        /// Alignment-mode variant of SetNeedleDataInRow. Each needle copies colors, stitch lengths,
        /// flags and system modifications from the first technical row where either bed knits
        /// (IsKnitting). Range marks for all needles come from the first technical row. Buffers are
        /// written back only when modified.
        /// </summary>
        private void SetNeedleDataInRowByFirstKnittingRowOfNeedle(bool overwriteManual, IRowData designRow)
        {
            var rowDataOfDesign = designRow.State.GetRowsOfVisualRow(designRow.VisualRowNumber).Where(a => a.IsTechnicalRow).ToArray();
            var needleWriteStatus = new bool[designRow.State.NrOfNeedles];
            var designRowColorIndexFrontWriteable = designRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var designRowColorIndexRearWriteable = designRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var designRowStitchLengthIndexFrontWriteable = designRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            var designRowStitchLengthIndexRearWriteable = designRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
            var designRowFormFlagsWriteable = designRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var designRowFormFlagsL1Writeable = designRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
            var designRowRangeMarksWriteableNext = designRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
            var designRowSystemModificationFrontWriteable = designRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
            var designRowSystemModificationRearWriteable = designRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

            for (ushort ri = 0; ri < rowDataOfDesign.Length; ri++)
            {
                var knittingRowData = rowDataOfDesign[ri];
                var knittingNeedleActionFrontReadOnly = knittingRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
                var knittingNeedleActionRearReadOnly = knittingRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
                var knittingColorIndexFrontReadOnly = knittingRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                var knittingColorIndexRearReadOnly = knittingRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                var knittingStitchLengthIndexFrontReadOnly = knittingRowData.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
                var knittingStitchLengthIndexRearReadOnly = knittingRowData.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
                var knittingFormFlagsReadOnly = knittingRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                var knittingFormFlagsL1ReadOnly = knittingRowData.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
                var knittingSystemModificationFrontReadOnly = knittingRowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
                var knittingSystemModificationRearReadOnly = knittingRowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
                // Stops once every needle has been filled; needles that never knit keep their old
                // values.
                var isAllNeedleBooleanWriteableTrue = !needleWriteStatus.Any(a => a == false);

                if (isAllNeedleBooleanWriteableTrue)
                {
                    break;
                }

                for (var needleIndex = 0; needleIndex < stateData.NrOfNeedles; needleIndex++)
                {
                    // A row where neither bed knits at this needle does not settle it, so a later
                    // row can.
                    if (!knittingNeedleActionFrontReadOnly[needleIndex].IsKnitting() && !knittingNeedleActionRearReadOnly[needleIndex].IsKnitting())
                    {
                        continue;
                    }

                    if (needleWriteStatus[needleIndex])
                    {
                        continue;
                    }

                    // Marked before copying, so only the first knitting row is used for this
                    // needle.
                    needleWriteStatus[needleIndex] = true;

                    if (knittingColorIndexFrontReadOnly[needleIndex].GetTableColorType() != TableColorTypes.DefinitionColor)
                    {
                        designRowColorIndexFrontWriteable[needleIndex] = knittingColorIndexFrontReadOnly[needleIndex];
                    }

                    if (knittingColorIndexRearReadOnly[needleIndex].GetTableColorType() != TableColorTypes.DefinitionColor)
                    {
                        designRowColorIndexRearWriteable[needleIndex] = knittingColorIndexRearReadOnly[needleIndex];
                    }

                    designRowStitchLengthIndexFrontWriteable[needleIndex] = knittingStitchLengthIndexFrontReadOnly[needleIndex];
                    designRowStitchLengthIndexRearWriteable[needleIndex] = knittingStitchLengthIndexRearReadOnly[needleIndex];
                    designRowFormFlagsWriteable[needleIndex] = knittingFormFlagsReadOnly[needleIndex];
                    designRowFormFlagsL1Writeable[needleIndex] = knittingFormFlagsL1ReadOnly[needleIndex];
                    designRowSystemModificationFrontWriteable[needleIndex] = knittingSystemModificationFrontReadOnly[needleIndex];
                    designRowSystemModificationRearWriteable[needleIndex] = knittingSystemModificationRearReadOnly[needleIndex];
                }
            }

            // Needs at least one technical row in the visual row. Range marks are taken from the
            // first one for every needle, knitting or not.
            var knittingRangeMarksReadOnly = rowDataOfDesign[0].GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);

            for (var needleIndex = 0; needleIndex < stateData.NrOfNeedles; needleIndex++)
            {
                designRowRangeMarksWriteableNext[needleIndex] = knittingRangeMarksReadOnly[needleIndex];
            }

            if (designRowColorIndexFrontWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.ColorIndexFront, designRowColorIndexFrontWriteable);
            }

            if (designRowColorIndexRearWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.ColorIndexRear, designRowColorIndexRearWriteable);
            }

            if (designRowStitchLengthIndexFrontWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.StitchLengthIndexFront, designRowStitchLengthIndexFrontWriteable);
            }

            if (designRowStitchLengthIndexRearWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.StitchLengthIndexRear, designRowStitchLengthIndexRearWriteable);
            }

            if (designRowFormFlagsWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.FormFlags, designRowFormFlagsWriteable);
            }

            if (designRowFormFlagsL1Writeable.IsModified)
            {
                designRow.Set(NeedleDataKind.FormFlagsL1, designRowFormFlagsL1Writeable);
            }

            if (designRowRangeMarksWriteableNext.IsModified)
            {
                designRow.Set(NeedleDataKind.NeedleRangeMarks, designRowRangeMarksWriteableNext);
            }

            if (designRowSystemModificationFrontWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.SystemModificationFront, designRowSystemModificationFrontWriteable);
            }

            if (designRowSystemModificationRearWriteable.IsModified)
            {
                designRow.Set(NeedleDataKind.SystemModificationRear, designRowSystemModificationRearWriteable);
            }
        }

        /// <summary>
        /// Makes the design row's control data match the determining row for every kind in
        /// CONTROLDATA_TO_COPY. A kind at its default on the source is removed from the design row;
        /// any other kind is set from a writable copy of the source value. Each kind is handled
        /// independently, walking the array from the end.
        /// </summary>
        private static void SetControlDataInRow(IRowData determineRowData, IRowData designRow)
        {
            for (var i = CONTROLDATA_TO_COPY.Length - 1; i >= 0; i--)
            {
                if (determineRowData.IsDefault(CONTROLDATA_TO_COPY[i]))
                {
                    designRow.Remove(CONTROLDATA_TO_COPY[i]);
                }
                else
                {
                    designRow.Set(CONTROLDATA_TO_COPY[i], determineRowData.GetOrDefault(CONTROLDATA_TO_COPY[i]).GetWriteable());
                }
            }
        }

        /// <summary>
        /// For each needle of the region, follows its loop through the rows of the visual row to
        /// where it ends up. Returns one trace for each end needle that differs from its start,
        /// with traces to the same end needle merged.
        /// </summary>
        private static List<RackingTransferNeedleTrace> GetRackingTransferNeedleTraces(int nrOfNeedles, List<IRowData> rowsOfDesignRow)
        {
            // Ermittelt Quelle und Ziel von Nadeln.
            var allRackingTransferList = new List<RackingTransferNeedleTrace>();
            for (int sourceNeedle = 0; sourceNeedle < nrOfNeedles; sourceNeedle++)
            {
                var targetNeedle = sourceNeedle;
                var targetBed = Bed.None;
                // Set to false once the first row with a non-zero racking is met, so
                // FirstRackingRowIndex and the bed reached there are recorded only once.
                var firstRackingDetected = true;
                var firstRackingRowIndex = 0;
                var firstRackingTargetBed = Bed.None;
                foreach (var rowDataOfTransferType in rowsOfDesignRow)
                {
                    // Design rows hold no transfers to follow.
                    if (rowDataOfTransferType.IsDesignRow)
                    {
                        continue;
                    }
                    var transferTypeRowNeedleActionFrontReadOnly = rowDataOfTransferType.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var transferTypeRowNeedleActionRearReadOnly = rowDataOfTransferType.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                    // A Stitch on either bed at the start needle ends the trace for that needle,
                    // even before any transfer.
                    if (transferTypeRowNeedleActionFrontReadOnly[sourceNeedle] == NeedleActionId.Stitch)
                    {
                        break;
                    }

                    if (transferTypeRowNeedleActionRearReadOnly[sourceNeedle] == NeedleActionId.Stitch)
                    {
                        break;
                    }

                    // Knit rows without a Stitch at this needle are passed over.
                    if (rowDataOfTransferType.IsKnitRow)
                    {
                        continue;
                    }

                    // A missing racking value counts as 0.
                    var rackingRearwardMoveNeedleSpaces = rowDataOfTransferType.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
                    // A delivery from the front bed sends the loop to the rear, shifting the
                    // target left by the racking value; a delivery from the rear sends it to the
                    // front, shifting it right. The bed test stops two moves in a row toward the
                    // same bed. Example: for source 5, a front delivery at racking 2 gives target
                    // 3 on the rear, and a later rear delivery at racking -1 gives 2 on the front.
                    if (targetBed != Bed.Rear && transferTypeRowNeedleActionFrontReadOnly[targetNeedle].IsDeliver())
                    {
                        targetNeedle -= rackingRearwardMoveNeedleSpaces;
                        targetBed = Bed.Rear;
                    }
                    else if (targetBed != Bed.Front && transferTypeRowNeedleActionRearReadOnly[sourceNeedle].IsDeliver())
                    {
                        targetNeedle += rackingRearwardMoveNeedleSpaces;
                        targetBed = Bed.Front;
                    }
                    else
                    {
                        // A row with no delivery at the traced needle leaves it where it is.
                        continue;
                    }

                    // A transfer at racking 0 moves the loop without counting as the first
                    // racking.
                    if (rackingRearwardMoveNeedleSpaces != 0 && firstRackingDetected)
                    {
                        firstRackingRowIndex = rowDataOfTransferType.RowIndex;
                        firstRackingTargetBed = targetBed;
                        firstRackingDetected = false;
                    }

                    // Tracing stops once the target leaves 0 to nrOfNeedles-1, and the trace keeps
                    // the last computed target.
                    if (targetNeedle < 0)
                    {
                        break;
                    }

                    if (targetNeedle >= nrOfNeedles)
                    {
                        break;
                    }
                }

                // A needle that ends where it started produces no trace. In the example above, 5→2
                // is kept with the first row's FirstRackingRowIndex and TargetBed Rear.
                if (targetNeedle != sourceNeedle)
                {
                    allRackingTransferList.Add(new RackingTransferNeedleTrace
                    {
                        SourceNeedle = sourceNeedle,
                        TargetNeedle = targetNeedle,
                        TargetBed = firstRackingTargetBed,
                        FirstRackingRowIndex = firstRackingRowIndex,
                    });
                }
            }

            // Merges traces that end on the same needle into one.
            var rackingTransferList = new List<RackingTransferNeedleTrace>();
            foreach (var transOrder in allRackingTransferList.ToList())
            {
                // The first trace for each target handles all of that target's traces, so later
                // ones are skipped.
                if (rackingTransferList.Any(tr => tr.TargetNeedle == transOrder.TargetNeedle))
                {
                    continue;
                }

                var listOrdersToSameTargetNeedle = allRackingTransferList.Where(tr => tr.TargetNeedle == transOrder.TargetNeedle).ToList();
                if (listOrdersToSameTargetNeedle.Count == 1)
                {
                    rackingTransferList.Add(transOrder);
                    continue;
                }

                // The merged trace takes its source and first-racking row from the trace that
                // racked earliest, and its bed from the trace that racked latest. Example: 4→6
                // (row 10, Rear) and 8→6 (row 12, Front) become 4→6, row 10, Front.
                var transOrderWithSmallestRowIndex = listOrdersToSameTargetNeedle.OrderBy(a => a.FirstRackingRowIndex).First();
                var transOrderWithLargestRowIndex = listOrdersToSameTargetNeedle.OrderByDescending(a => a.FirstRackingRowIndex).First();

                rackingTransferList.Add(new RackingTransferNeedleTrace
                {
                    SourceNeedle = transOrderWithSmallestRowIndex.SourceNeedle,
                    TargetNeedle = transOrder.TargetNeedle,
                    TargetBed = transOrderWithLargestRowIndex.TargetBed,
                    FirstRackingRowIndex = transOrderWithSmallestRowIndex.FirstRackingRowIndex,
                });
            }

            return rackingTransferList;
        }

        private static IList<RackingGroupe> GetRackingGroupes(List<RackingTransferNeedleTrace> rackingTransferList)
        {
            /// Wo es suffiziente Ueberschneidungen zwischen den Nadelgruppen gibt (egal in welchem Verhaeltnis im Vergleich zu der Gesamtdistanz), werden ALLE Nadeln dazwischen als „zur Gruppe gehoerig“ interpretiert
            /// und damit als Ganzes jeweils mit Kreuzung oder ohne Kreuzung oder ganz ohne Uebertrag dargestellt.
            IList<RackingGroupe> groupList = new List<RackingGroupe>();

            // Each trace spans from the smaller to the larger of its source and target. It joins
            // the first group whose span it touches or encloses, widening that group, or else
            // starts a new group. Groups are not merged with each other afterwards, so the result
            // depends on trace order. Example: 2→5 makes [2,5]; 4→1 (span 1 to 4) joins it and
            // widens it to [1,5]; 8→9 starts a new group.
            foreach (var rackingTransferNeedleTrace in rackingTransferList)
            {
                var minNeedleValue = Math.Min(rackingTransferNeedleTrace.SourceNeedle, rackingTransferNeedleTrace.TargetNeedle);
                var maxNeedleValue = Math.Max(rackingTransferNeedleTrace.SourceNeedle, rackingTransferNeedleTrace.TargetNeedle);
                var findExistingGroupe = groupList.FirstOrDefault(rg => (minNeedleValue >= rg.MingroupNdlIndex && minNeedleValue <= rg.MaxgroupNdlIndex)
                                                                        || (maxNeedleValue >= rg.MingroupNdlIndex && maxNeedleValue <= rg.MaxgroupNdlIndex)
                                                                        || (minNeedleValue < rg.MingroupNdlIndex && maxNeedleValue > rg.MaxgroupNdlIndex));

                // FirstOrDefault yields a default struct with a null list when nothing matches,
                // which is how an absent group is detected.
                if (findExistingGroupe.GroupeNeedleTraceList is not null)
                {
                    // RackingGroupe is a struct, so findExistingGroupe is a copy. Its list is
                    // shared by reference, but the new bounds exist only in the copy. IndexOf
                    // finds the stored slot by value equality before the copy is changed.
                    var existingGroupeIndex = groupList.IndexOf(findExistingGroupe);
                    findExistingGroupe.GroupeNeedleTraceList.Add(rackingTransferNeedleTrace);
                    findExistingGroupe.MingroupNdlIndex = Math.Min(findExistingGroupe.MingroupNdlIndex, minNeedleValue);
                    findExistingGroupe.MaxgroupNdlIndex = Math.Max(findExistingGroupe.MaxgroupNdlIndex, maxNeedleValue);
                    // Stores the widened bounds back into the list.
                    groupList[existingGroupeIndex] = findExistingGroupe;
                }
                else
                {
                    groupList.Add(new RackingGroupe
                    {
                        MingroupNdlIndex = minNeedleValue,
                        MaxgroupNdlIndex = maxNeedleValue,
                        GroupeNeedleTraceList = new List<RackingTransferNeedleTrace>
                            {
                                rackingTransferNeedleTrace,
                            },
                    });
                }
            }

            return groupList;
        }

        /// <summary>
        /// Diese Methode erstellt Designsymbole für Kreuzungen von Technikreihen.
        /// </summary>
        /// <param name="groupList">Eine Liste enthält alle RackingGroupen zwischen den selben Bett, die ausgenutzt werden.</param>
        /// <param name="overwriteManual">Ist eine Variable, die definiert werden soll, entweder vorhandenes Symbol überschrieben werden oder nicht.</param>
        /// <param name="designRow">Die Designreihe.</param>
        private void SetCrossingDesignSymbols(IList<RackingGroupe> groupList, bool overwriteManual, IRowData designRow)
        {
            // Symbols are written only at each trace's source needle; needles between source and
            // target keep theirs.
            var designRowSymbolIdWriteable = designRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            var designRowSelectionReadOnly = designRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);

            foreach (var groupe in groupList)
            {
                foreach (var rackingTransferNeedleTrace in groupe.GroupeNeedleTraceList)
                {
                    // Same selection rule as in SetDesignSymbols: with overwriteManual only
                    // needles whose column, row or selection cell is selected are changed.
                    if (overwriteManual)
                    {
                        if (!stateData.GetColumnByIndex(rackingTransferNeedleTrace.SourceNeedle).IsColumnSelected
                            && !designRow.IsRowSelected
                            && designRowSelectionReadOnly[rackingTransferNeedleTrace.SourceNeedle] == 0)
                        {
                            continue;
                        }
                    }
                    else if (designRowSymbolIdWriteable[rackingTransferNeedleTrace.SourceNeedle] != 0
                             && (designRowSymbolIdWriteable[rackingTransferNeedleTrace.SourceNeedle] < (SymbolId)1800
                                 || designRowSymbolIdWriteable[rackingTransferNeedleTrace.SourceNeedle] > (SymbolId)2299))
                    {
                        // Without overwriteManual, a source needle whose symbol is set and lies
                        // outside 1800–2299 is kept. Unlike SetDesignSymbols, 133 counts as manual
                        // here.
                        continue;
                    }

                    // A lone trace in its group gets the plain symbol: 2106 when it moves right
                    // (target above source), 2104 when it moves left.
                    if (groupe.GroupeNeedleTraceList.Count == 1)
                    {
                        designRowSymbolIdWriteable[rackingTransferNeedleTrace.SourceNeedle] =
                            (SymbolId)(ushort)(rackingTransferNeedleTrace.TargetNeedle > rackingTransferNeedleTrace.SourceNeedle
                                          ? 2106
                                          : 2104);
                    }
                    else if ((rackingTransferNeedleTrace.TargetBed == Bed.Front
                              && groupe.GroupeNeedleTraceList.Any(rtnt => rtnt.FirstRackingRowIndex < rackingTransferNeedleTrace.FirstRackingRowIndex
                                                                          && (rtnt.SourceNeedle - rtnt.TargetNeedle != rackingTransferNeedleTrace.SourceNeedle - rackingTransferNeedleTrace.TargetNeedle)))
                             || (rackingTransferNeedleTrace.TargetBed == Bed.Rear
                                 && groupe.GroupeNeedleTraceList.Any(rtnt => rtnt.FirstRackingRowIndex > rackingTransferNeedleTrace.FirstRackingRowIndex
                                                                             && (rtnt.SourceNeedle - rtnt.TargetNeedle != rackingTransferNeedleTrace.SourceNeedle - rackingTransferNeedleTrace.TargetNeedle))))
                    {
                        // Crossing symbol: a front-bound trace crosses when another trace in its
                        // group started racking earlier with a different offset, and a rear-bound
                        // trace when another started later with a different offset. Example: 3→5
                        // to Front at row 12 and 6→4 at row 10 have offsets -2 and 2, so needle 3
                        // gets 2107.
                        designRowSymbolIdWriteable[rackingTransferNeedleTrace.SourceNeedle] =
                            (SymbolId)(ushort)(rackingTransferNeedleTrace.TargetNeedle > rackingTransferNeedleTrace.SourceNeedle
                                          ? 2107
                                          : 2105);
                    }
                    else
                    {
                        // Otherwise the plain symbol, as for a single trace.
                        designRowSymbolIdWriteable[rackingTransferNeedleTrace.SourceNeedle] =
                            (SymbolId)(ushort)(rackingTransferNeedleTrace.TargetNeedle > rackingTransferNeedleTrace.SourceNeedle
                                          ? 2106
                                          : 2104);
                    }
                }
            }

            var kwLayer = designRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

            if (false /* other version: kwLayer == KwLayer.L1Optic */)
            {
                for (var nri = 0; nri < designRowSymbolIdWriteable.Length; nri++)
                {
                    if (layerL1OpticDictionary.ContainsKey(designRowSymbolIdWriteable[nri]))
                    {
                        designRowSymbolIdWriteable[nri] = layerL1OpticDictionary[designRowSymbolIdWriteable[nri]];
                    }
                }
            }

            // The whole symbol buffer is written back, including needles no trace touched.
            designRow.Set(NeedleDataKind.SymbolId, designRowSymbolIdWriteable);
        }

        /// <summary>
        /// Resets every non-Stitch front and rear action of the first nrOfNeedles needles to Not,
        /// reading the current buffers and writing through separate writable copies. Stitch actions
        /// are kept.
        /// </summary>
        private static void DeleteNeedleActions(IRowData designRow, int nrOfNeedles)
        {
            var designRowNeedleActionFrontReadOnly = designRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var designRowNeedleActionFrontWriteable = designRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var designRowNeedleActionRearReadOnly = designRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            var designRowNeedleActionRearWriteable = designRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            for (var needleIndex = 0; needleIndex < nrOfNeedles; needleIndex++)
            {
                if (designRowNeedleActionFrontReadOnly[needleIndex] != NeedleActionId.Stitch)
                {
                    designRowNeedleActionFrontWriteable[needleIndex] = NeedleActionId.Not;
                }

                if (designRowNeedleActionRearReadOnly[needleIndex] != NeedleActionId.Stitch)
                {
                    designRowNeedleActionRearWriteable[needleIndex] = NeedleActionId.Not;
                }
            }

            designRow.Set(NeedleDataKind.NeedleActionFront, designRowNeedleActionFrontWriteable);
            designRow.Set(NeedleDataKind.NeedleActionRear, designRowNeedleActionRearWriteable);
        }

        #endregion Methods

        #region pdm

        /// <summary>
        /// Span of needles covered by a group of overlapping traces, and the traces in it. As a
        /// value type, a changed copy must be stored back into its list.
        /// </summary>
        private struct RackingGroupe
        {
            /// <summary>
            /// Inclusive bounds, widened as traces join the group.
            /// </summary>
            public int MingroupNdlIndex;
            public int MaxgroupNdlIndex;
            public List<RackingTransferNeedleTrace> GroupeNeedleTraceList;
        }

        /// <summary>
        /// Where one needle's loop starts and ends across the rows of a visual row.
        /// </summary>
        private struct RackingTransferNeedleTrace
        {
            public int SourceNeedle;
            public int TargetNeedle;
            /// <summary>
            /// Bed reached at the first non-zero racking. After merging, this is the bed of the
            /// trace that racked latest.
            /// </summary>
            public Bed TargetBed;
            /// <summary>
            /// Row index of the first transfer with non-zero racking, or 0 if there was none. The
            /// crossing test compares traces by this value.
            /// </summary>
            public int FirstRackingRowIndex;
        }
        #endregion
    }
}
