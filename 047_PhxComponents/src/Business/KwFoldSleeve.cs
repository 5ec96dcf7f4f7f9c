/*
 * Filters, collapses and folds the needle rows of one pattern state held in targetState, which
 * SetStateData assigns through the State setter and which the filtering, collapsing and folding
 * methods read. Assigning a design filter state first stamps each of its rows with source row and
 * needle ids taken from the owning design state. CalculateAndAssignDesignFilterState and
 * GetCopyOfPatternElement drive the same sequence: copy or clone the data, point an instance at
 * it, collapse suspend spans, fold docking spans out of the rows, then drop rows or needles of the
 * other knitting layer. Folding recomputes the per-row docking span dictionaries on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// Folds sleeves, collapses suspend areas and filters knitting layers of pattern state data.
    /// </summary>
    internal class KwFoldSleeve : IKwFoldSleeve
    {
        /// <summary>
        /// Null after construction; SetStateData must run before the filter, collapse or fold
        /// methods, since they dereference it without a check.
        /// </summary>
        private IStateDataBase targetState;
        /// <summary>
        /// Per-row docking spans found by FindDockingAreas and cleared at the start of each search.
        /// Left lists are sorted by ascending start and right lists by descending start, which is
        /// the order FoldSleeve needs so that moving needles for one span does not shift the spans
        /// still to be processed.
        /// </summary>
        private readonly Dictionary<IRowData, List<PhxSpan<int>>> spansDockingLeft;
        private readonly Dictionary<IRowData, List<PhxSpan<int>>> spansDockingRight;
        /// <summary>
        /// Per-row runs of consecutive source needles filled by FindSourcePosSpansInRow, each a
        /// tuple of current start, length and first source needle id; nothing in this class clears
        /// them, so each row can be added only once per instance.
        /// </summary>
        private readonly Dictionary<IRowData, List<(int start, int count, int sourceId)>> spansFoldLeft;
        private readonly Dictionary<IRowData, List<(int start, int count, int sourceId)>> spansFoldRight;

        /// <summary>
        /// Returns false and leaves every row in place when no row carries layer L0.
        /// </summary>
        public bool ShowRowLayerL0()
        {
            return ShowRowLayer(KwLayer.L0);
        }

        public bool ShowRowLayerL1()
        {
            return ShowRowLayer(KwLayer.L1);
        }

        /// <summary>
        /// Remove all rows from the stateData that do not belong to the given layer.
        /// </summary>
        protected bool ShowRowLayer(KwLayer showLayer)
        {
            (bool hasLayerL0, bool hasLayerL1) = HasLayerInRow();
            // && binds tighter than ||, so this reads as "L1 requested but absent, or L0 requested
            // but absent"; returning early keeps the filter from deleting every row of a state
            // that lacks the requested layer.
            if (showLayer == KwLayer.L1 && !hasLayerL1 || showLayer == KwLayer.L0 && !hasLayerL0)
            {
                return false;
            }
            List<IRowData> deleteRows = new List<IRowData>();
            // Rows are only collected here and removed in one call afterwards, so indexes into
            // Rows stay valid while scanning.
            for (int i = targetState.Rows.Count - 1; i >= 0; i--)
            {
                IRowData actRow = targetState.Rows[i];
                // A row without a layer value is compared as the value cast from byte.MaxValue, so
                // it is removed along with rows of the other layer unless that value equals the
                // requested layer.
                if ((actRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)!.KnittingLayer ?? (KwLayer)byte.MaxValue) != showLayer)
                {
                    deleteRows.Add(actRow);
                }
            }
            targetState.RemoveRows(deleteRows);
            return true;
        }

        public bool ShowColumnLayerL0()
        {
            // Both filters run even if the first fails, because each result is stored before
            // combining; the row filter may therefore remove rows while the column filter still
            // returns false.
            bool showRowLayerOkay = ShowRowLayer(KwLayer.L0);
            bool showColumnLayerOkay = ShowColumnLayer(KwLayer.L0);
            return showRowLayerOkay && showColumnLayerOkay;
        }

        public bool ShowColumnLayerL1()
        {
            bool showRowLayerOkay = ShowRowLayer(KwLayer.L1);
            bool showColumnLayerOkay = ShowColumnLayer(KwLayer.L1);
            return showRowLayerOkay && showColumnLayerOkay;
        }

        protected bool ShowColumnLayer(KwLayer showLayer)
        {
            (bool hasLayerL0, bool hasLayerL1) = HasLayerInColumn();
            // Same precedence as the row check: returns false, removing no needles, when no column
            // carries the requested layer in its ColumnKwLayer control data.
            if (showLayer == KwLayer.L1 && !hasLayerL1 || showLayer == KwLayer.L0 && !hasLayerL0)
            {
                return false;
            }
            // in mechanic (needle) Sicht haben die L0 Daten den Layer L1 und umgekehrt
            var deleteLayer = showLayer == KwLayer.L0 ? KwLayer.L1 : KwLayer.L0;
            targetState.RemoveNeedlesOfKwLayer(deleteLayer);
            return true;
        }

        protected (bool hasLayerL0, bool hasLayerL1) HasLayerInRow()
        {
            bool hasLayerL0 = false;
            bool hasLayerL1 = false;
            // Stops scanning once both layers have been seen; a state whose rows all lack a layer
            // value returns (false, false).
            foreach (var actRow in targetState.Rows)
            {
                var actRowKwLayer = actRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer ?? (KwLayer)byte.MaxValue;
                hasLayerL0 = hasLayerL0 || actRowKwLayer == KwLayer.L0;
                hasLayerL1 = hasLayerL1 || actRowKwLayer == KwLayer.L1;
                if (hasLayerL0 && hasLayerL1)
                {
                    break;
                }
            }
            return (hasLayerL0, hasLayerL1);
        }

        protected (bool hasLayerL0, bool hasLayerL1) HasLayerInColumn()
        {
            bool hasLayerL0 = false;
            bool hasLayerL1 = false;
            // Scans columns by needle index using ColumnKwLayer control data rather than the row
            // layers, and stops early once both layers are found; a null layer value matches
            // neither.
            for (int needleIndex = 0; needleIndex < targetState.NrOfNeedles; needleIndex++)
            {
                var actColumnKwLayer = targetState.GetColumnByIndex(needleIndex)
                                            .GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer)
                                        .KnittingLayer;
                hasLayerL0 = hasLayerL0 || actColumnKwLayer == KwLayer.L0;
                hasLayerL1 = hasLayerL1 || actColumnKwLayer == KwLayer.L1;
                if (hasLayerL0 && hasLayerL1)
                {
                    break;
                }
            }
            return (hasLayerL0, hasLayerL1);
        }

        /// <summary>
        /// DesignPatternState holds additional Elements for Source Row and Source Needle data. This function generates these elements  
        /// from designStateData RowIds for SourceRowData and a tabu array from ColumnIds for SourceNeedleData. 
        /// </summary>
        private void InitSourceRowAndNeedleData()
        {
            // Determine if targetState also implements IDesignFilterStateData
            if (targetState is not IDesignFilterStateData designFilterStateData)
            {
                return; // Exit if not applicable
            }

            // Retrieve the design state data associated with designFilterState
            IDesignStateData designState = designFilterStateData.DesignState;

            // Create a tabu array based on design state data ColumnIds
            uint[] tabu = designState.Columns.Select(static columnData => columnData.ColumnId).ToArray();

            // Iterate over target state data rows in reverse order
            for (int i = targetState.Rows.Count - 1; i >= 0; i--)
            {
                // Retrieve the active rows from both the current and design state data
                IRowData actRow = targetState.Rows[i];
                // Rows are paired by index with the design state, so this relies on the filter
                // state holding its rows in the design state's order; each target row also
                // receives designState.NrOfNeedles entries.
                IRowData actRowSource = designState.Rows[i];

                // Retrieve and open writeable SourceRow and SourceNeedle data for the current row
                var actSourceRow = actRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                var actSourceNeedle = actRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                // The arrays returned here are written directly; the changes are committed by
                // CloseDirectData(true) and then stored back on the row with Set, so neither step
                // can be dropped.
                uint[] directDataSourceRow = actSourceRow.OpenDirectData();
                ushort[] directDataSourceNeedle = actSourceNeedle.OpenDirectData();

                // Assign rowId and tabu-sorted columnIds to the source arrays
                for (int j = 0; j < designState.NrOfNeedles; j++)
                {
                    // The column id array is built once before the loop because it is the same for
                    // every row. Every needle gets the design row's RowId, and needle j gets the
                    // ColumnId of design column j narrowed to ushort; a row with RowId 7 and
                    // ColumnIds {10, 11, 20} yields SourceRow {7, 7, 7} and SourceNeedle {10, 11,
                    // 20}.
                    directDataSourceRow[j] = actRowSource.RowId;  // Set the rowId
                    directDataSourceNeedle[j] = (ushort)tabu[j];  // Set the tabu-sorted columnId
                }

                // Close the writable source data and apply updated values
                actSourceRow.CloseDirectData(true);
                actSourceNeedle.CloseDirectData(true);
                actRow.Set(NeedleDataKind.SourceRow, actSourceRow);
                actRow.Set(NeedleDataKind.SourceNeedle, actSourceNeedle);
            }
        }

        /// <summary>
        /// Returns false without changing anything when no row carries a suspend flag. Otherwise
        /// down-arrow spans are collapsed for L0 then L1, then up-arrow spans for L0 then L1, each
        /// pass rescanning the state left by the previous one.
        /// </summary>
        public bool CollapsSleeveAndBody()
        {
            if (!HasSuspendAreas())
            {
                return false;
            }
            CollapsSuspendRowsDownArrow(KwLayer.L0);
            CollapsSuspendRowsDownArrow(KwLayer.L1);
            CollapsSuspendRowsUpArrow(KwLayer.L0);
            CollapsSuspendRowsUpArrow(KwLayer.L1);
            return true;
        }

        public bool HasSuspendAreas()
        {
            foreach (IRowData row in targetState.Rows)
            {
                // Only the L0 FormFlags data is checked, on every row whatever its layer, whereas
                // the collapse passes look only at rows of the layer they process.
                INeedleDataFormFlags formFlags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                if (formFlags.Contains(FormFlags.BasicSuspendUp) || formFlags.Contains(FormFlags.BasicSuspendDown))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One run of needles carrying a suspend flag: rowIndex is the row's RowIndex, and start
        /// and count give the needle range.
        /// </summary>
        protected struct SuspendSpan
        {
            public int rowIndex;
            public int start;
            public int count;

            public SuspendSpan(int rowIndex, int start, int count)
            {
                this.rowIndex = rowIndex;
                this.start = start;
                this.count = count;
            }
        }

        protected void CollapsSuspendRowsDownArrow(KwLayer layer)
        {
            // GetSuspendSpansInPattern returns spans in ascending row order; reversing processes
            // them from the highest row index down.
            var suspendSpans = GetSuspendSpansInPattern(layer, FormFlags.BasicSuspendDown);
            suspendSpans.Reverse();
            foreach (var suspendSpan in suspendSpans)
            {
                // The span stores row.RowIndex, which is used here as a position in
                // targetState.Rows, so row indexes are expected to match list positions.
                int indexSourceRow = suspendSpan.rowIndex;
                // From the span's row, each later row of the same layer is chained to the previous
                // one: CopyNeedles gets the span's needle range for row j and the current source
                // row, after which j becomes the source, so the range is passed along the layer's
                // rows one step at a time up to the last row.
                for (int j = indexSourceRow + 1; j < targetState.NrOfRows; j++)
                {
                    var designRow = targetState.Rows[j];
                    var sourceRow = targetState.Rows[indexSourceRow];
                    if ((designRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)!.KnittingLayer ?? (KwLayer)byte.MaxValue) == layer)
                    {
                        targetState.CopyNeedles(suspendSpan.start, suspendSpan.start, suspendSpan.count, true, designRow, sourceRow, true);
                        indexSourceRow = j;
                    }
                }
                // indexSourceRow now names the last same-layer row of the chain, or the span's own
                // row if no later row shares its layer; its range is reset and marked transparent.
                // Example: a span at row 2 covering needles 5 to 7, with L0 rows at 4 and 6,
                // copies between rows 4 and 2, then 6 and 4, and finally clears needles 5 to 7 of
                // row 6.
                var row = targetState.Rows[indexSourceRow];
                row.ResetNeedleData((ushort)suspendSpan.start, suspendSpan.count, false);
                var actTransparencyData = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                actTransparencyData.Fill(suspendSpan.start, suspendSpan.count, NeedleTransparency.Transparent);
                row.Set(NeedleDataKind.Transparency, actTransparencyData);
            }
        }

        protected void CollapsSuspendRowsUpArrow(KwLayer layer)
        {
            // Mirror of the down-arrow pass: spans are processed in ascending row order without
            // reversing, and each chain walks toward lower row indexes, so the range ends up
            // cleared and transparent in the lowest same-layer row below the span.
            var suspendSpans = GetSuspendSpansInPattern(layer, FormFlags.BasicSuspendUp);
            foreach (var suspendSpan in suspendSpans)
            {
                int indexSourceRow = suspendSpan.rowIndex;
                for (int j = indexSourceRow - 1; j >= 0; j--)
                {
                    var designRow = targetState.Rows[j];
                    var sourceRow = targetState.Rows[indexSourceRow];
                    if ((designRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)!.KnittingLayer ?? (KwLayer)byte.MaxValue) == layer)
                    {
                        targetState.CopyNeedles(suspendSpan.start, suspendSpan.start, suspendSpan.count, true, designRow, sourceRow, true);
                        indexSourceRow = j;
                    }
                }
                var row = targetState.Rows[indexSourceRow];
                row.ResetNeedleData((ushort)suspendSpan.start, suspendSpan.count, false);
                var actTransparencyData = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                actTransparencyData.Fill(suspendSpan.start, suspendSpan.count, NeedleTransparency.Transparent);
                row.Set(NeedleDataKind.Transparency, actTransparencyData);
            }
        }

        /// <summary>
        /// Collects spans only from rows of the given layer, in row order; rows without a layer
        /// value are compared as the byte.MaxValue sentinel.
        /// </summary>
        private List<SuspendSpan> GetSuspendSpansInPattern(KwLayer layer, FormFlags formFlag)
        {
            var result = new List<SuspendSpan>();
            for (int i = 0; i < targetState.NrOfRows; i++)
            {
                var row = targetState.Rows[i];
                if ((row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)!.KnittingLayer ?? (KwLayer)byte.MaxValue) == layer)
                {
                    result.AddRange(GetSuspendSpansInRow(row, formFlag));
                }
            }
            return result;
        }

        /// <summary>
        /// Splits the row's L0 form flags into maximal runs of needles with the given flag set. For
        /// 12 needles flagged at 3, 4, 5 and 9 this yields spans (row, 3, 3) and (row, 9, 1).
        /// </summary>
        private List<SuspendSpan> GetSuspendSpansInRow(IRowData row, FormFlags formFlag)
        {
            var result = new List<SuspendSpan>();

            var formFlagsL0 = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);

            int startIndex = 0;
            int count = 0;
            for (int needleIndex = 0; needleIndex < targetState.NrOfNeedles; needleIndex++)
            {
                // Any needle without the flag closes the current run, so a flagged needle either
                // starts a run or directly extends the open one.
                if (( formFlagsL0[needleIndex] & formFlag )!= 0)
                {
                    if (count == 0)
                    {
                        startIndex = needleIndex;
                        count = 1;
                    }
                    else if (startIndex + count == needleIndex)
                    {
                        count++;
                    }
                }
                else if (count > 0)
                {
                    result.Add(new SuspendSpan(row.RowIndex, startIndex, count));
                    startIndex = 0;
                    count = 0;
                }
            }
            // Closes a run that reaches the last needle.
            if (count > 0)
            {
                result.Add(new SuspendSpan(row.RowIndex, startIndex, count));
            }
            return result;
        }

        public IStateDataBase State
        {
            get
            {
                return targetState;
            }

            private set
            {
                // Only a different reference reinitialises source data, so assigning the same
                // state again keeps whatever source ids earlier operations wrote.
                if (!ReferenceEquals(targetState, value))
                {
                    targetState = value;
                    InitSourceRowAndNeedleData();
                }
            }
        }

        /// <summary>
        /// The span dictionaries are created once per instance and reused by every later search.
        /// </summary>
        public KwFoldSleeve()
        {
            targetState = null;
            spansDockingLeft = new Dictionary<IRowData, List<PhxSpan<int>>>();
            spansDockingRight = new Dictionary<IRowData, List<PhxSpan<int>>>();
            spansFoldLeft = new Dictionary<IRowData, List<(int start, int count, int sourceId)>>();
            spansFoldRight = new Dictionary<IRowData, List<(int start, int count, int sourceId)>>();
        }

        /// <summary>
        /// Calculates and assigns the design filter state to the specified <see cref="IDesignStateData"/>.
        /// </summary>
        /// <param name="designState">The design state data to which the calculated filter state should be assigned.</param>
        /// <param name="kwLayerFilterType">The type of KwLayer filter requested.</param>
        /// <param name="isCollapsed">Indicates whether the filter state is collapsed.</param>
        /// <param name="isFolded">Indicates whether the filter state is folded.</param>
        /// <returns>
        /// <c>true</c> if the design filter state was successfully calculated and assigned;
        /// <c>false</c> if the filter state could not be applied.
        /// </returns>
        public bool CalculateAndAssignDesignFilterState(IDesignStateData designState, KwLayerFilterType kwLayerFilterType, bool isFolded = false, bool isCollapsed = false)
        {
            // With no layer filter, collapse or fold, any existing filter state is removed and
            // false is returned, so false here also covers the unfiltered case and not only a
            // failed creation.
            if (kwLayerFilterType == KwLayerFilterType.All && !isCollapsed && !isFolded)
            {
                if (designState.DesignFilterState != null)
                {
                    designState.RemoveDesignFilterState();
                }

                return false;
            }

            // The filter state is created fresh, filled with a copy of the design content and made
            // this instance's target; if it implements IDesignFilterStateData, the State setter
            // stamps its rows with the design's row and column ids before any transformation runs.
            designState.CreateDesignFilterState();
            if (designState.DesignFilterState is { } filterState)
            {
                designState.CopyContent(filterState, true);
                SetStateData(filterState);
                // Transformations run in a fixed order, collapse, then fold, then layer filter, so
                // folding sees the collapsed rows and rows or needles are removed only at the end.
                if (isCollapsed)
                {
                    CollapsSleeveAndBody();
                }
                if (isFolded)
                {
                    FoldSleeve();
                }

                // The Show results are ignored, so the recorded kind reflects the request even
                // when the requested layer is absent and nothing was removed.
                var designFilterStateKind = DesignFilterStateKind.All;
                switch (kwLayerFilterType)
                {
                    case KwLayerFilterType.L0:
                        ShowRowLayerL0();
                        designFilterStateKind = DesignFilterStateKind.RowL0;
                        break;
                    case KwLayerFilterType.L1:
                        ShowRowLayerL1();
                        designFilterStateKind = DesignFilterStateKind.RowL1;
                        break;
                    case KwLayerFilterType.C0:
                        ShowColumnLayerL0();
                        designFilterStateKind = DesignFilterStateKind.ColumnL0;
                        break;
                    case KwLayerFilterType.C1:
                        ShowColumnLayerL1();
                        designFilterStateKind = DesignFilterStateKind.ColumnL1;
                        break;
                    case KwLayerFilterType.All:
                        break;
                }
                // Collapse and fold are added as flags on top of the layer value; a C1 request
                // with collapsing records ColumnL1 | IsCollapsed.
                if(isCollapsed)
                {
                    designFilterStateKind |= DesignFilterStateKind.IsCollapsed;
                }
                if (isFolded)
                {
                    designFilterStateKind |= DesignFilterStateKind.IsFolded;
                }

                // This instance keeps filterState as its target after returning.
                filterState.DesignFilterStateKind = designFilterStateKind;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a copy of a given pattern element and applies design filter settings 
        /// such as collapsing, folding, and layer visibility based on the specified 
        /// design filter state kind.
        /// </summary>
        /// <param name="sourcePatternElement">The original pattern element to copy.</param>
        /// <param name="designFilterStateKind">
        /// Specifies the filter settings to apply, including collapse, fold, and which 
        /// knitting layer (L0/L1) should remain visible.
        /// </param>
        /// <returns>A copy of the provided pattern element with the specified design filter applied.</returns>
        public IPatternElementData GetCopyOfPatternElement(IPatternElementData sourcePatternElement, DesignFilterStateKind designFilterStateKind)
        {
            var kwLayerFilterType = KwLayerFilterType.All;
            // Clearing the collapse and fold bits leaves only the layer value, and anything other
            // than the four layer values maps to All. For example RowL1 | IsFolded yields L1 with
            // isFolded true and isCollapsed false.
            switch (designFilterStateKind & ~(DesignFilterStateKind.IsCollapsed | DesignFilterStateKind.IsFolded))
            {
                case DesignFilterStateKind.RowL0:
                    kwLayerFilterType = KwLayerFilterType.L0;
                    break;
                case DesignFilterStateKind.RowL1:
                    kwLayerFilterType = KwLayerFilterType.L1;
                    break;
                case DesignFilterStateKind.ColumnL0:
                    kwLayerFilterType = KwLayerFilterType.C0;
                    break;
                case DesignFilterStateKind.ColumnL1:
                    kwLayerFilterType = KwLayerFilterType.C1;
                    break;
            }
            var isFolded = designFilterStateKind.HasFlag(DesignFilterStateKind.IsFolded);
            var isCollapsed = designFilterStateKind.HasFlag(DesignFilterStateKind.IsCollapsed);
            return GetCopyOfPatternElement(
            sourcePatternElement,
            kwLayerFilterType: kwLayerFilterType,
            isFolded: isFolded,
            isCollapsed: isCollapsed);
        }

        /// <summary>
        /// Creates a copy of a given pattern element and applies optional filtering operations
        /// such as collapsing, folding, and knitting layer visibility.
        /// </summary>
        /// <param name="sourcePatternElement">The original pattern element to copy.</param>
        /// <param name="kwLayerFilterType">The type of KwLayer filter to apply (L0, L1, C0, C1, or All).</param>
        /// <param name="isFolded">If true, the pattern will be folded (i.e. sleeve docking areas will be removed).</param>
        /// <param name="isCollapsed">If true, the pattern will be collapsed (i.e. sleeve and body suspension areas will be merged).</param>
        /// <returns>A new instance of the pattern element with the requested transformations applied.</returns>
        public IPatternElementData GetCopyOfPatternElement(
            IPatternElementData sourcePatternElement,
            KwLayerFilterType kwLayerFilterType,
            bool isFolded,
            bool isCollapsed)
        {
            // The clone is transformed by a separate IKwFoldSleeve obtained from
            // DependencyInjectionFactory, so this instance's target state and span dictionaries
            // are left untouched; the steps run in the same order as in
            // CalculateAndAssignDesignFilterState, and their results are ignored.
            var patternElement = sourcePatternElement.PhxClone();
            var kfs = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>();
            kfs.SetStateData(patternElement.StateData);

            if (isCollapsed)
            {
                kfs.CollapsSleeveAndBody();
            }

            if (isFolded)
            {
                kfs.FoldSleeve();
            }

            switch (kwLayerFilterType)
            {
                case KwLayerFilterType.L0:
                    kfs.ShowRowLayerL0();
                    break;
                case KwLayerFilterType.L1:
                    kfs.ShowRowLayerL1();
                    break;
                case KwLayerFilterType.C0:
                    kfs.ShowColumnLayerL0();
                    break;
                case KwLayerFilterType.C1:
                    kfs.ShowColumnLayerL1();
                    break;
            }
            return patternElement;
        }

        /// <summary>
        /// Both overloads go through the State setter, so source data is initialised only when the
        /// state reference changes.
        /// </summary>
        public void SetStateData(ISinglePatternStateDataBase state)
        {
            State = state;
        }

        public void SetStateData(IPatternElementStateData state)
        {
            State = state;
        }

        /// <summary>
        /// Returns false with rows unchanged when no docking span exists. With onlyFormData set,
        /// only transparency and form key data are shifted, and the vacated needles are not
        /// cleared.
        /// </summary>
        public bool FoldSleeve(bool onlyFormData = false)
        {
            // Parts that were detected as valid for folding will be moved
            if (!FindDockingAreas())
            {
                return false; // Nothing to do
            }

            // Left
            foreach (var item in spansDockingLeft)
            {
                foreach (PhxSpan<int> span in item.Value)
                {
                    var actRow = item.Key;
                    // Moves needles 0 to Start-1 right by Count so they cover the docking span; a
                    // span at 4 of length 3 moves needles 0 to 3 onto 3 to 6. Spans come in
                    // ascending start order: for spans (2, 2) and (8, 3) the first move shifts 0
                    // to 1 onto 2 to 3, the second shifts 0 to 7 onto 3 to 10, so both areas drop
                    // out and five needles at the left edge are vacated.
                    var srcPos = 0;
                    var destPos = span.Count;
                    var count = span.Start;
                    if (onlyFormData)
                    {
                        MoveOnlyFormData(actRow, srcPos, destPos, count);
                        continue;
                    }
                    actRow.MoveNeedles(srcPos, destPos, count);
                }

                if (!onlyFormData)
                {
                    var actRowLeft = item.Key;
                    var sourceRow = actRowLeft.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                    var sourceNeedle = actRowLeft.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                    var transparencyDataLeft = actRowLeft.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var frontData = actRowLeft.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var rearData = actRowLeft.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    // The vacated left edge is as wide as all spans of the row together. Those
                    // needles get the uint and ushort maximum as a no-source marker, which
                    // FindSourcePosSpansInRow skips and ResetSourcePos also writes, plus full
                    // transparency and no front or rear needle action.
                    int overdriveIndex = item.Value.Sum(static a => a.Count);
                    for (int i = 0; i < overdriveIndex; i++)
                    {
                        sourceRow[i] = uint.MaxValue;
                        sourceNeedle[i] = ushort.MaxValue;
                        transparencyDataLeft[i] = NeedleTransparency.Transparent; //Transparent
                        frontData[i] = NeedleActionId.Not;
                        rearData[i] = NeedleActionId.Not;
                    }
                    actRowLeft.Set(NeedleDataKind.SourceRow, sourceRow);
                    actRowLeft.Set(NeedleDataKind.SourceNeedle, sourceNeedle);
                    actRowLeft.Set(NeedleDataKind.Transparency, transparencyDataLeft);
                    actRowLeft.Set(NeedleDataKind.NeedleActionFront, frontData);
                    actRowLeft.Set(NeedleDataKind.NeedleActionRear, rearData);
                }
            }
            // Right
            foreach (var item in spansDockingRight)
            {
                foreach (PhxSpan<int> span in item.Value)
                {
                    var actRowRight = item.Key;
                    // Moves everything right of the span left by Count onto it; with 20 needles a
                    // span at 12 of length 3 moves needles 15 to 19 onto 12 to 16. Spans come in
                    // descending start order, so removing the rightmost span first leaves the
                    // starts of the remaining spans valid.
                    var srcPos = span.Start + span.Count;
                    var destPos = span.Start;
                    var count = targetState.NrOfNeedles - span.Start - span.Count;
                    if (onlyFormData)
                    {
                        MoveOnlyFormData(actRowRight, srcPos, destPos, count);
                        continue;
                    }
                    actRowRight.MoveNeedles(srcPos, destPos, count);
                }

                if (!onlyFormData)
                {
                    var actRowRight = item.Key;
                    var sourceRow = actRowRight.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                    var sourceNeedle = actRowRight.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                    var transparencyDataRight = actRowRight.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var frontData = actRowRight.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var rearData = actRowRight.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    int overdriveIndex = item.Value.Sum(static a => a.Count);
                    // Clears the last overdriveIndex needles, counted from the row's own state
                    // needle count; 20 needles and spans totalling 5 clear needles 15 to 19.
                    for (int i = actRowRight.State.NrOfNeedles - overdriveIndex; i < actRowRight.State.NrOfNeedles; i++)
                    {
                        sourceRow[i] = uint.MaxValue;
                        sourceNeedle[i] = ushort.MaxValue;
                        transparencyDataRight[i] = NeedleTransparency.Transparent; //Transparent
                        frontData[i] = NeedleActionId.Not;
                        rearData[i] = NeedleActionId.Not;
                    }
                    actRowRight.Set(NeedleDataKind.SourceRow, sourceRow);
                    actRowRight.Set(NeedleDataKind.SourceNeedle, sourceNeedle);
                    actRowRight.Set(NeedleDataKind.Transparency, transparencyDataRight);
                    actRowRight.Set(NeedleDataKind.NeedleActionFront, frontData);
                    actRowRight.Set(NeedleDataKind.NeedleActionRear, rearData);
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike FindDockingAreas, which also reads FormFlagsL1, this checks only the L0 form
        /// flags, so it can return false for a state that FoldSleeve would still fold.
        /// </summary>
        public bool HasDockingAreas()
        {
            foreach (IRowData row in targetState.Rows)
            {
                INeedleDataFormFlags formFlagsL0 = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                if( formFlagsL0.Contains(FormFlags.BasicDockingLeft) || formFlagsL0.Contains(FormFlags.BasicDockingRight))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool FindDockingAreas()
        {
            spansDockingLeft.Clear();
            spansDockingRight.Clear();
            // Row
            foreach (IRowData row in targetState.Rows)
            {
                // A needle counts as docking if the docking bit is set in either its L0 or its L1
                // form flags; each row is visited once, so the Add calls below meet no duplicate
                // key.
                INeedleDataFormFlags formFlagsL0 = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                INeedleDataFormFlagsL1 formFlagsL1 = row.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);

                // Left Sleeves
                FindDockingAreaLeftSleeve(row, formFlagsL0, formFlagsL1);

                // Right Sleeves
                FindDockingAreaRightSleeve(row, formFlagsL0, formFlagsL1);
            }
            // Both dictionaries are cleared at the start, so they hold only the spans of the
            // current state.
            return (spansDockingLeft is { Count: > 0 } || spansDockingRight is { Count: > 0 });
        }

        /// <summary>
        /// Groups each row's needles into runs whose SourceNeedle ids rise by exactly one per
        /// needle, then sorts the runs into spansFoldLeft and spansFoldRight. The result is true if
        /// the left dictionary holds any row, including rows added by earlier calls.
        /// </summary>
        protected bool FindSourcePosSpansInRow()
        {
            foreach (IRowData row in targetState.Rows)
            {
                var spansInRow = new List<(int start, int count, int sourceId)>();
                INeedleDataSourceRow sourceRow = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
                INeedleDataSourceNeedle sourceNeedle = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
                var tmpStartPosAndCount = (start: 0, count: 0, sourceId: 0);
                for (int needleIndex = 0; needleIndex < targetState.NrOfNeedles; needleIndex++)
                {
                    // Needles with both source values at their maximum, as after folding or
                    // ResetSourcePos, and needles with both at zero are skipped without closing
                    // the current run.
                    if (sourceRow[needleIndex] != uint.MaxValue || sourceNeedle[needleIndex] != ushort.MaxValue)
                    {
                        if (sourceRow[needleIndex] == 0 && sourceNeedle[needleIndex] == 0)
                        {
                            continue;
                        }
                        if (tmpStartPosAndCount.count == 0)
                        {
                            tmpStartPosAndCount.start = needleIndex;
                            tmpStartPosAndCount.sourceId = sourceNeedle[needleIndex];
                            tmpStartPosAndCount.count = 1;
                        }
                        else
                        {
                            // Compares with the needle immediately before, even if that needle was
                            // skipped, so a run continues only when adjacent positions hold
                            // consecutive source needle ids; SourceRow is not compared.
                            if (sourceNeedle[needleIndex] - sourceNeedle[needleIndex - 1] == 1)
                            {
                                tmpStartPosAndCount.count++;
                            }
                            else
                            {
                                spansInRow.Add(tmpStartPosAndCount);
                                tmpStartPosAndCount.start = needleIndex;
                                tmpStartPosAndCount.sourceId = sourceNeedle[needleIndex];
                                tmpStartPosAndCount.count = 1;
                            }
                        }
                    }
                }
                if (tmpStartPosAndCount.count != 0)
                {
                    spansInRow.Add(tmpStartPosAndCount);
                }
                if (spansInRow.Count > 0)
                {
                    var leftLayerSpans = new List<(int start, int count, int sourceId)>();
                    var rightLayerSpans = new List<(int start, int count, int sourceId)>();
                    foreach (var span in spansInRow)
                    {
                        // A run whose current start lies right of its first source needle id goes
                        // to the left list, all others, equal included, to the right list.
                        // Example: needles 5 to 7 with source ids 2 to 4 and needle 8 with source
                        // id 10 give (5, 3, 2) on the left and (8, 1, 10) on the right.
                        if (span.start > span.sourceId)
                        {
                            leftLayerSpans.Add((span.start, span.count, span.sourceId));
                        }
                        else
                        {
                            rightLayerSpans.Add((span.start, span.count, span.sourceId));
                        }
                    }
                    // Left runs are ordered by ascending start and right runs by descending start,
                    // matching the order used for the docking spans.
                    leftLayerSpans.Sort((a, b) => a.start == b.start ? 0 : a.start > b.start ? 1 : -1);
                    rightLayerSpans.Sort((a, b) => a.start == b.start ? 0 : a.start < b.start ? 1 : -1);
                    // Rows without runs get no entry; Dictionary.Add requires that the row is not
                    // already a key from an earlier call.
                    spansFoldLeft.Add(row, new List<(int start, int count, int sourceId)>(leftLayerSpans));
                    spansFoldRight.Add(row, new List<(int start, int count, int sourceId)>(rightLayerSpans));
                }
            }
            return (spansFoldLeft.Count > 0);
        }

        /// <summary>
        /// Builds maximal runs of needles flagged BasicDockingLeft in either layer's flags; only a
        /// row with at least one run gets an entry in spansDockingLeft.
        /// </summary>
        protected void FindDockingAreaLeftSleeve(IRowData row, INeedleDataFormFlags formFlagsL0, INeedleDataFormFlagsL1 formFlagsL1)
        {
            var spansInRowLeft = new List<PhxSpan<int>>();
            int startLeft = 0;
            int countLeft = 0;
            // LeftSleeve
            for(int needleIndex = 0; needleIndex < targetState.NrOfNeedles; needleIndex++)
            {
                if (( formFlagsL0[needleIndex] & FormFlags.BasicDockingLeft) != 0
                    || (formFlagsL1[needleIndex] & FormFlags.BasicDockingLeft) != 0 )
                {
                    if (countLeft == 0)
                    {
                        startLeft = needleIndex;
                    }
                    countLeft++;
                }
                else if (countLeft > 0)
                {
                    spansInRowLeft.Add(new PhxSpan<int>(startLeft, countLeft));
                    countLeft = 0;
                }
            }
            // The ascending order is what FoldSleeve's left pass relies on.
            spansInRowLeft.Sort((a,b) => (a.Start==b.Start  ? 0: (a.Start>b.Start ?  1 : -1)));
            if (spansInRowLeft.Count > 0)
            {
                spansDockingLeft.Add(row, new List<PhxSpan<int>>(spansInRowLeft));
            }
        }

        /// <summary>
        /// Same run detection for BasicDockingRight, including a run that reaches the last needle;
        /// a row with runs gets an entry in spansDockingRight.
        /// </summary>
        protected void FindDockingAreaRightSleeve(IRowData row, INeedleDataFormFlags formFlagsL0, INeedleDataFormFlagsL1 formFlagsL1)
        {
            var spansInRowRight = new List<PhxSpan<int>>();
            int startRight = 0;
            int countRight = 0;
            // RightSleeve
            for (int needleIndex = 0; needleIndex < targetState.NrOfNeedles; needleIndex++)
            {
                if ((formFlagsL0[needleIndex] & FormFlags.BasicDockingRight) != 0
                    || (formFlagsL1[needleIndex] & FormFlags.BasicDockingRight) != 0 )
                {
                    if (countRight == 0)
                    {
                        startRight = needleIndex;
                    }
                    countRight++;
                }
                else if (countRight > 0)
                {
                    spansInRowRight.Add(new PhxSpan<int>(startRight, countRight));
                    countRight = 0;
                }
            }
            if (countRight > 0)
            {
                spansInRowRight.Add(new PhxSpan<int>(startRight, countRight));
            }
            // Descending start order lets FoldSleeve's right pass remove the rightmost span first.
            spansInRowRight.Sort((a, b) => (a.Start == b.Start ? 0 : (a.Start < b.Start ? 1 : -1)));
            if (spansInRowRight.Count > 0)
            {
                spansDockingRight.Add(row, new List<PhxSpan<int>>(spansInRowRight));
            }
        }

        /// <summary>
        /// Sets an identity mapping: every needle's source row is the row's RowNumber and its
        /// source needle is its own index, so row number 12 with 4 needles gives {12, 12, 12, 12}
        /// and {0, 1, 2, 3}. Unlike InitSourceRowAndNeedleData, this uses RowNumber and positions
        /// rather than design RowIds and ColumnIds.
        /// </summary>
        protected void InitSourcePos()
        {
            foreach (IRowData row in targetState.Rows)
            {
                var sourceDataRow = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                var sourceDataNeedle = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                sourceDataRow.Fill(0, targetState.NrOfNeedles, (uint)row.RowNumber);
                for (int i = 0; i < targetState.NrOfNeedles; i++)
                {
                    sourceDataNeedle[i] = (ushort)i;
                }
                row.Set(NeedleDataKind.SourceRow, sourceDataRow);
                row.Set(NeedleDataKind.SourceNeedle, sourceDataNeedle);
            }
        }

        /// <summary>
        /// Writes the maximum-value no-source marker to every needle, the same marker FoldSleeve
        /// writes to vacated needles.
        /// </summary>
        protected void ResetSourcePos()
        {
            foreach (IRowData row in targetState.Rows)
            {
                var sourceDataRow = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                var sourceDataNeedle = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                sourceDataRow.Fill(0, targetState.NrOfNeedles, uint.MaxValue);
                sourceDataNeedle.Fill(0, targetState.NrOfNeedles, ushort.MaxValue);
                row.Set(NeedleDataKind.SourceRow, sourceDataRow);
                row.Set(NeedleDataKind.SourceNeedle, sourceDataNeedle);
            }
        }

        /// <summary>
        /// Applies ArrayBlockCopy to transparency, form border, form mark and form module key data
        /// only; each array is copied out, moved, set back into the writeable data and stored on
        /// the row, while needle actions and source ids stay where they were.
        /// </summary>
        protected void MoveOnlyFormData(IRowData row, int srcPos, int destPos, int count)
        {
            var transparencyData = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
            var mTransparencyNeedleDataArray = transparencyData.CopyToArray();
            mTransparencyNeedleDataArray = ArrayBlockCopy<NeedleTransparency>(mTransparencyNeedleDataArray, srcPos, destPos, count);
            transparencyData.Set(mTransparencyNeedleDataArray);
            row.Set(NeedleDataKind.Transparency, transparencyData);

            var formBorderData = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
            var mFormBorderNeedleDataArray = formBorderData.CopyToArray();
            mFormBorderNeedleDataArray = ArrayBlockCopy<Key16>(mFormBorderNeedleDataArray, srcPos, destPos, count);
            formBorderData.Set(mFormBorderNeedleDataArray);
            row.Set(NeedleDataKind.FormBorderColorKey, formBorderData);

            var formMarkData = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
            var mFormMarkNeedleDataArray = formMarkData.CopyToArray();
            mFormMarkNeedleDataArray = ArrayBlockCopy<Key16>(mFormMarkNeedleDataArray, srcPos, destPos, count);
            formMarkData.Set(mFormMarkNeedleDataArray);
            row.Set(NeedleDataKind.FormMarkKey, formMarkData);

            var formModuleData = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            var mFormModuleNeedleDataArray = formModuleData.CopyToArray();
            mFormModuleNeedleDataArray = ArrayBlockCopy<KeKey16>(mFormModuleNeedleDataArray, srcPos, destPos, count);
            formModuleData.Set(mFormModuleNeedleDataArray);
            row.Set(NeedleDataKind.FormModuleKey, formModuleData);
        }

        /// <summary>
        /// Moves count elements from srcPos to destPos inside srcArray and fills the |srcPos -
        /// destPos| positions left behind with default(T); the array is changed in place and also
        /// returned.
        /// </summary>
        private static T[] ArrayBlockCopy<T>(T[] srcArray, int srcPos, int destPos, int count)
        {
            // The temporary array covers the whole written range, data plus gap, so srcArray needs
            // room for count + |srcPos - destPos| elements from the smaller of the two positions.
            var tmpArray = new T[count + Math.Abs(srcPos - destPos)];
            // Moving right puts the gap first. Example: srcPos 0, destPos 3, count 4 gives 7
            // slots, slots 3 to 6 get elements 0 to 3, and copying back from index 0 leaves
            // defaults at 0 to 2 and the data at 3 to 6.
            if (srcPos < destPos)
            {
                Array.Copy(srcArray, srcPos, tmpArray, Math.Abs(srcPos - destPos), count);
                Array.Copy(tmpArray, 0, srcArray, srcPos, count + Math.Abs(srcPos - destPos));
            }
            else
            {
                // Moving left puts the gap after the data. Example: srcPos 5, destPos 2, count 3
                // fills slots 0 to 2 with elements 5 to 7, and copying back at 2 puts the data at
                // 2 to 4 and defaults at 5 to 7; FoldSleeve's right pass chooses count so this
                // range ends at the last needle.
                Array.Copy(srcArray, srcPos, tmpArray, 0, count);
                Array.Copy(tmpArray, 0, srcArray, destPos, count + Math.Abs(srcPos - destPos));
            }
            return srcArray;
        }
    }
}
