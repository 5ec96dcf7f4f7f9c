/*
 * Commands that read and rewrite the selection of a state's rows for the raster views and
 * selection dialogs: clearing, selecting all, inverting, growing to rows or columns, picking
 * positions, control data, segments and modules, moving the selection border, and deleting,
 * inserting or duplicating at the selection. Most commands take the state from the first of the
 * given rows and return unchanged when that list is empty. Reads go through GetSelectionMask and
 * writes through ChangeNeedles. Several commands first turn column selection, and sometimes row
 * selection, into needle bits, so that single needles can then be unselected. The IStateFilter
 * overloads forward the filter's rows to the row overloads.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.Filters;
    using Phx.Components.Data.PatternData.State;
    using Phx.Extensions;
    using Phx.Components.Infrastructure;
    using Phx.Components.Native;
    using Phx.Components.ViewModelFactory.Base;

    /// <content>
    /// The selection commands of the raster views and the selection dialogs (declared nowhere;
    /// written from their callers and the state's own selection methods). A needle counts as
    /// selected when its row, its column or the needle itself carries the selection. Each command
    /// runs in one transaction of the caller's group when asked to.
    /// </content>
    internal partial class StateSelection
    {
        /// <summary>
        /// Backing list for ErrorMessages, which hands it out only as a read-only view.
        /// </summary>
        private readonly List<EvidenceMessage> errorMessages = new List<EvidenceMessage>();

        public IReadOnlyList<EvidenceMessage> ErrorMessages => errorMessages;

        #region Clear, select all, invert

        /// <summary>
        /// Row flags, needle selection bits and the selected control data of each given row are
        /// cleared, then the column flags of the whole state. Example: with keepSearchResult set, a
        /// needle holding Selection | SearchHit keeps SearchHit; without it, the needle ends with
        /// none of the three bits. An empty row list gives no state, and nothing is done, not even
        /// a transaction unit.
        /// </summary>
        public void ClearSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool keepSearchResult = false)
        {
            var state = StateOf(filteredRows);
            if (state == null)
            {
                return;
            }

            // The caller's flag and group id are handed to the unit unchanged, and every write
            // below sits inside its using scope.
            using (new TransactionUnit(TransactionId.StateData_ClearSelection, withTransactionHandling, transactionGroupId))
            {
                // Without keepSearchResult the search marks go too.
                var cleared = keepSearchResult ? SelectionKind.Selection : SelectionKind.Selection | SelectionKind.SearchResult | SelectionKind.SearchHit;
                foreach (var row in filteredRows)
                {
                    row.IsRowSelected = false;
                    // ChangeNeedles writes the row back only when this mask actually removed a
                    // bit, so rows that are already clear are left untouched.
                    ChangeNeedles(row, (n, kind) => kind & ~cleared);
                    row.ClearSelectedCds(SelectionKind.Selection);
                    if (!keepSearchResult)
                    {
                        row.ClearSelectedCds(SelectionKind.SearchResult);
                        row.ClearSelectedCds(SelectionKind.SearchHit);
                    }
                }

                // Columns belong to the whole state, so this also unselects columns for rows
                // outside the filtered list.
                state.Columns.ForEach(column => column.IsColumnSelected = false);
            }
        }

        public void ClearSelection(IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, bool keepSearchResult = false)
            => ClearSelection(filter.GetFilteredRows(), withTransactionHandling, transactionGroupId, keepSearchResult);

        /// <summary>
        /// Only the row flags are set, while needle bits and column flags stay. No state lookup is
        /// made, so an empty list just opens and closes the unit.
        /// </summary>
        public void SelectAll(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            using (new TransactionUnit(TransactionId.StateData_SelectAll, withTransactionHandling, transactionGroupId))
            {
                filteredRows.ForEach(row => row.IsRowSelected = true);
            }
        }

        public void SelectAll(IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default)
            => SelectAll(filter.GetFilteredRows(), withTransactionHandling, transactionGroupId);

        /// <summary>
        /// Every needle of the rows that was selected (by row, column or itself) is unselected and
        /// every other one selected; the selection is then held by the needles alone.
        /// </summary>
        public void InvertSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            var state = StateOf(filteredRows);
            if (state == null)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.StateData_InvertSelection, withTransactionHandling, transactionGroupId))
            {
                // The mask is read before the columns are turned into needle bits, so it still
                // counts column selection. ColumnSelectionToNeedles then writes that column
                // selection into every row of the state and clears the column flags.
                var selected = GetSelectionMask(filteredRows);
                ColumnSelectionToNeedles(state);
                for (int r = 0; r < filteredRows.Count; r++)
                {
                    var row = filteredRows[r];
                    // The row flag can be dropped because the mask already holds it: a selected
                    // row had every needle true, so all its needles end unselected.
                    row.IsRowSelected = false;
                    // ChangeNeedles calls the lambda within this iteration, so the loop variable r
                    // still names this row. Example: a needle selected only by its column has mask
                    // true, so the Selection bit just added by ColumnSelectionToNeedles is removed
                    // again.
                    ChangeNeedles(row, (n, kind) => selected[r][n] ? kind & ~SelectionKind.Selection : kind | SelectionKind.Selection);
                }
            }
        }

        #endregion

        #region Rows and columns

        /// <summary>
        /// Every row that holds a selected needle becomes a selected row.
        /// </summary>
        public bool ExtendSelectionToRowSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            // The mask covers row, column and needle selection, so a row whose needle is selected
            // only by a column qualifies too. With no rows the mask is empty and false comes back.
            var selected = GetSelectionMask(filteredRows);
            var rowsToSelect = filteredRows.Where((row, r) => !row.IsRowSelected && selected[r].Any(s => s)).ToArray();
            // False, and no transaction, when every row with a selected needle is already a
            // selected row.
            if (rowsToSelect.Length == 0)
            {
                return false;
            }

            using (new TransactionUnit(TransactionId.StateData_ExtendSelectionToRowSelection, withTransactionHandling, transactionGroupId))
            {
                rowsToSelect.ForEach(row => row.IsRowSelected = true);
            }

            return true;
        }

        /// <summary>
        /// Every column that holds a selected needle of the rows becomes a selected column.
        /// </summary>
        public bool ExtendSelectionToColumnSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            var state = StateOf(filteredRows);
            if (state == null)
            {
                return false;
            }

            var selected = GetSelectionMask(filteredRows);
            // Each unselected column is tested against every filtered row's mask at its
            // ColumnIndex. A column already selected is left out, so a repeated call returns
            // false.
            var columnsToSelect = state.Columns.Where(column => !column.IsColumnSelected && selected.Any(row => row[column.ColumnIndex])).ToArray();
            if (columnsToSelect.Length == 0)
            {
                return false;
            }

            using (new TransactionUnit(TransactionId.StateData_ExtendSelectionToColumnSelection, withTransactionHandling, transactionGroupId))
            {
                columnsToSelect.ForEach(column => column.IsColumnSelected = true);
            }

            return true;
        }

        #endregion

        #region Select by positions, control data and segments

        /// <summary>
        /// Adds the given needles to the selection; gives the first selected run (lowest row, then
        /// leftmost needle) of the given positions.
        /// </summary>
        public (uint RowIndex, ushort StartNeedleAddress, int Length) Select(IReadOnlyList<IRowData> filteredRows, BitArray[] selectedPositions, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            (uint RowIndex, ushort StartNeedleAddress, int Length) first = default;
            // first stays default, with Length 0, when no position is set; a real run always has a
            // Length of at least 1.
            bool found = false;
            using (new TransactionUnit(TransactionId.StateData_SelectionData, withTransactionHandling, transactionGroupId))
            {
                // Rows beyond the shorter of the two lists are left unchanged, and needles past
                // the row's BitArray keep their kind. Bits are only added here, never removed.
                for (int r = 0; r < filteredRows.Count && r < selectedPositions.Length; r++)
                {
                    var positions = selectedPositions[r];
                    ChangeNeedles(filteredRows[r], (n, kind) => n < positions.Length && positions[n] ? kind | SelectionKind.Selection : kind);
                    if (!found)
                    {
                        // Example: row bits 0001110100 give start 3, and the while loop stops at
                        // index 6, so the run is (RowIndex, 3, 3); the lone bit at 7 is not part
                        // of it. Only the first row, in list order, with any set bit is reported.
                        int start = Enumerable.Range(0, positions.Length).FirstOrDefault(n => positions[n], -1);
                        if (start >= 0)
                        {
                            int end = start;
                            while (end < positions.Length && positions[end])
                            {
                                end++;
                            }

                            // RowIndex is the row's own index in the state, not its place r in the
                            // filtered list.
                            first = ((uint)filteredRows[r].RowIndex, (ushort)start, end - start);
                            found = true;
                        }
                    }
                }
            }

            return first;
        }

        /// <summary>
        /// Selects the given control data of each row; gives the first row that got one.
        /// </summary>
        public (uint RowIndex, ushort StartNeedleAddress) SelectControlData(IReadOnlyList<IRowData> filteredRows, HashSet<ControlDataKind>[] controlDataKindsToSelect, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            (uint RowIndex, ushort StartNeedleAddress) first = default;
            bool found = false;
            using (new TransactionUnit(TransactionId.StateData_UpdateControlDataSelection, withTransactionHandling, transactionGroupId))
            {
                // Rows with a null or empty set are skipped. The first row that gets a kind is
                // reported with needle address 0, and default (0, 0) comes back when no row gets
                // one.
                for (int r = 0; r < filteredRows.Count && r < controlDataKindsToSelect.Length; r++)
                {
                    var kinds = controlDataKindsToSelect[r];
                    if (kinds == null || kinds.Count == 0)
                    {
                        continue;
                    }

                    kinds.ForEach(kind => filteredRows[r].SelectCd(kind));
                    if (!found)
                    {
                        first = ((uint)filteredRows[r].RowIndex, 0);
                        found = true;
                    }
                }
            }

            return first;
        }

        /// <summary>
        /// Removes the control data selection of each row whose kind the view does not show.
        /// </summary>
        public void RemoveSelectionInNonVisibleControlData(IReadOnlyList<IRowData> filteredRows, IReadOnlyList<RasterImageControlDataKind> visibleControlDataKinds)
        {
            // The visible kinds are converted to ControlDataKind once, into a set used for lookup;
            // no transaction unit is opened by this method.
            var visible = visibleControlDataKinds.Select(kind => kind.ToControlDataKind()).ToHashSet();
            foreach (var row in filteredRows)
            {
                // ToArray finishes the query over the selected kinds before DeselectCd runs for
                // any of them.
                row.GetSelectedControlData(SelectionKind.Selection).Where(kind => !visible.Contains(kind)).ToArray().ForEach(kind => row.DeselectCd(kind));
            }
        }

        /// <summary>
        /// Selects the needles of the rows in the columns of the colour or module arrangement's
        /// segment under the position.
        /// </summary>
        public void SelectSegmentOfPosition(IReadOnlyList<IRowData> filteredRows, Position<int> position, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            // With no rows StateOf gives null, no switch case matches, the range list is empty and
            // SelectColumnsInRows returns without a transaction.
            var segments = GetSegmentColumns(StateOf(filteredRows), position, false);
            SelectColumnsInRows(filteredRows, segments, withTransactionHandling, transactionGroupId);
        }

        public void SelectSegmentOfPosition(IStateFilter filter, Position<int> position, bool withTransactionHandling = false, Guid transactionGroupId = default)
            => SelectSegmentOfPosition(filter.GetFilteredRows(), position, withTransactionHandling, transactionGroupId);

        /// <summary>
        /// Selects every segment of the module arrangement that holds the module of the segment
        /// under the position (a colour arrangement's segment stands alone).
        /// </summary>
        public void SelectAllSegmentOfPosition(IStateFilter filter, Position<int> position, bool withTransactionHandling = false, Guid transactionGroupId = default)
        {
            var rows = filter.GetFilteredRows();
            // The state comes from the filter itself here, not from the first filtered row.
            SelectColumnsInRows(rows, GetSegmentColumns(filter.StateData, position, true), withTransactionHandling, transactionGroupId);
        }

        /// <summary>
        /// Colour arrangement: the segments whose half-open range from StartPosition to
        /// StartPosition + Count holds position.X; for example, a segment at 10 with Count 4 covers
        /// X 10 to 13 but not 14, and allOfModule has no effect on this branch. Module arrangement:
        /// empty when Init fails, otherwise the segment under the position or, with allOfModule,
        /// what GetSegments returns for it. A null result gives an empty list, as does any other
        /// state type.
        /// </summary>
        private static IReadOnlyList<(int Start, int Count)> GetSegmentColumns(IStateDataBase state, Position<int> position, bool allOfModule)
        {
            switch (state)
            {
                case IColorArrangementStateData ca:
                    var caSegments = DependencyInjectionFactory.GetInstance<ICASegments>();
                    caSegments.Init(ca.ColorArrangement);
                    return caSegments.Segments.Where(s => position.X >= s.StartPosition && position.X < s.StartPosition + s.Count).Select(s => (s.StartPosition, s.Count)).ToList();
                case IModuleArrangementStateData ma:
                    var maSegments = DependencyInjectionFactory.GetInstance<IMASegments>();
                    if (!maSegments.Init(ma.ModuleArrangement))
                    {
                        break;
                    }

                    var hit = allOfModule ? maSegments.GetSegments(position) : new[] { maSegments.GetSegment(position) }.Where(s => s != null).ToList();
                    return hit?.Select(s => (s.StartPosition, s.Count)).ToList() ?? new List<(int, int)>();
            }

            return new List<(int, int)>();
        }

        /// <summary>
        /// Needle n of every given row gets the Selection bit when it falls in any range. Existing
        /// bits are kept and no column flag is set. No ranges means no transaction.
        /// </summary>
        private static void SelectColumnsInRows(IReadOnlyList<IRowData> rows, IReadOnlyList<(int Start, int Count)> ranges, bool withTransactionHandling, Guid transactionGroupId)
        {
            if (ranges.Count == 0)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.StateData_SelectSegmentOfPosition, withTransactionHandling, transactionGroupId))
            {
                rows.ForEach(row => ChangeNeedles(row, (n, kind) => ranges.Any(range => n >= range.Start && n < range.Start + range.Count) ? kind | SelectionKind.Selection : kind));
            }
        }

        #endregion

        #region Modules

        /// <summary>
        /// Every module placed in the rows that has a selected needle gets all its needles selected.
        /// </summary>
        public void SelectPartlySelectedModules(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default)
            => ChangePartlySelectedModules(filteredRows, true, TransactionId.StateData_SelectPartlySelectedModules, withTransactionHandling, transactionGroupId);

        /// <summary>
        /// Every module placed in the rows that is selected only in part loses its selection.
        /// </summary>
        public void DeselectPartlySelectedModules(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default)
            => ChangePartlySelectedModules(filteredRows, false, TransactionId.StateData_DeselectPartlySelectedModules, withTransactionHandling, transactionGroupId);

        /// <summary>
        /// A placed module is told by its key and its origin (the needle's position less its offset
        /// inside the module).
        /// </summary>
        private static void ChangePartlySelectedModules(IReadOnlyList<IRowData> rows, bool select, TransactionId transactionId, bool withTransactionHandling, Guid transactionGroupId)
        {
            // The mask gives the full selection per needle, so a module covered by a selected row
            // or column counts as selected there.
            var selected = GetSelectionMask(rows);
            // modules records each needle's module identity, so the write pass below need not read
            // the key and offset data again; needles without a key stay null.
            var modules = new (Key16 Key, int Row, int Needle)?[rows.Count][];
            var partly = new Dictionary<(Key16, int, int), (bool Any, bool All)>();
            for (int r = 0; r < rows.Count; r++)
            {
                var keys = rows[r].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                var offsetX = rows[r].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                var offsetY = rows[r].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                modules[r] = new (Key16, int, int)?[keys.Length];
                for (int n = 0; n < keys.Length; n++)
                {
                    var key = keys[n].UnFlaggedKey;
                    if (key == Key16.Empty)
                    {
                        continue;
                    }

                    // Example: a needle at index 12 in row 40 with offsets X 2 and Y 1 belongs to
                    // the placement (key, 39, 10). Two placements of one key at different origins
                    // are counted apart.
                    var module = (key, rows[r].RowIndex - offsetY[n], n - offsetX[n]);
                    modules[r][n] = module;
                    partly.TryGetValue(module, out var state);
                    // The tuple is built before the assignment, so ContainsKey still tells whether
                    // this is the module's first needle. For the first needle, Any and All both
                    // equal its selection; later needles OR into Any and AND into All. Example:
                    // selected, unselected, selected gives (true, false).
                    partly[module] = (state.Any || selected[r][n], (state.All || !partly.ContainsKey(module)) && selected[r][n]);
                }
            }

            // Only modules with some but not all needles selected are changed. Fully selected and
            // fully unselected modules are left alone, and with nothing to change no transaction
            // is opened.
            var toChange = partly.Where(p => p.Value.Any && !p.Value.All).Select(p => p.Key).ToHashSet();
            if (toChange.Count == 0)
            {
                return;
            }

            using (new TransactionUnit(transactionId, withTransactionHandling, transactionGroupId))
            {
                // toChange is not empty here, so rows is not empty and state is set.
                var state = StateOf(rows);
                if (!select)
                {
                    // The needles of the module are unselected one by one, so the row and column
                    // selection is handed to the needles first.
                    RowAndColumnSelectionToNeedles(rows, state);
                }

                for (int r = 0; r < rows.Count; r++)
                {
                    var rowModules = modules[r];
                    // Needles past the row's key data and needles without a module keep their
                    // kind. The needles of a module in toChange get the Selection bit added or
                    // removed.
                    ChangeNeedles(rows[r], (n, kind) => n < rowModules.Length && rowModules[n] is { } m && toChange.Contains(m)
                        ? select ? kind | SelectionKind.Selection : kind & ~SelectionKind.Selection
                        : kind);
                }
            }
        }

        #endregion

        #region Selection border

        /// <summary>
        /// Moves the selection border: outward, the needles up to CountTop rows above, CountBottom
        /// below, CountLeft needles left and CountRight right of a selected needle form the border
        /// (with the diagonal corners only when asked); inward, the selected needles that have an
        /// unselected needle (or the rows' edge) that near. The border becomes the selection; an
        /// extended selection keeps the old selection beside an outward border. In a 1x1 pattern
        /// every second needle is knitted, so the left and right counts are doubled.
        /// </summary>
        public void ExecuteSelectionBorder(IReadOnlyList<IRowData> filteredRows, SelectionBorderParameter param, bool withTransactionHandling = false, Guid transactionGroupId = default, bool isRackingMode = false)
        {
            var state = StateOf(filteredRows);
            if (state == null)
            {
                return;
            }

            // Every test reads this mask, taken before any write, so one needle's new border value
            // never affects the tests of its neighbours.
            var selected = GetSelectionMask(filteredRows);
            // Example: CountLeft 1 and CountRight 2 with IsDouble1x1 become 2 and 4.
            int left = param.IsDouble1x1 ? param.CountLeft * 2 : param.CountLeft;
            int right = param.IsDouble1x1 ? param.CountRight * 2 : param.CountRight;
            int rows = filteredRows.Count;
            int needles = state.NrOfNeedles;

            // Tries every offset from -CountBottom to CountTop rows and from -left to right
            // needles, except the needle itself. Without diagonal corners, only offsets in the
            // same row or the same needle column are tried, giving a cross. Rows are counted in
            // the filtered list, so a neighbour past the last filtered row is off the edge even
            // when the state has more rows.
            bool IsNear(int r, int n, Func<int, int, bool> test)
            {
                // Rows above have higher indices; "top" is towards the last row.
                for (int dr = -param.CountBottom; dr <= param.CountTop; dr++)
                {
                    for (int dn = -left; dn <= right; dn++)
                    {
                        if ((dr == 0 && dn == 0) || (!param.IsWithDiagonalCorner && dr != 0 && dn != 0))
                        {
                            continue;
                        }

                        if (test(r + dr, n + dn))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            // Positions outside the rows or needles count as unselected, so the inward test marks
            // a selected needle at the edge whenever the counts reach past it.
            bool IsSelected(int r, int n) => r >= 0 && r < rows && n >= 0 && n < needles && selected[r][n];
            var border = new bool[rows][];
            for (int r = 0; r < rows; r++)
            {
                border[r] = new bool[needles];
                for (int n = 0; n < needles; n++)
                {
                    // Example in one row, with left and right 1 and top and bottom 0: selected
                    // needles 5 to 7 give an outward border at 4 and 8 (plus 5 to 7 with
                    // IsExtendSelection) and an inward border at 5 and 7.
                    border[r][n] = param.IsSelectionInward
                        ? selected[r][n] && IsNear(r, n, (rr, nn) => !IsSelected(rr, nn))
                        : selected[r][n] ? param.IsExtendSelection : IsNear(r, n, (rr, nn) => IsSelected(rr, nn));
                }
            }

            using (new TransactionUnit(TransactionId.StateData_SelectionBorder, withTransactionHandling, transactionGroupId))
            {
                // Column selection is moved into needle bits first; otherwise a selected column
                // would still mark needles outside the new border. Rows outside the filtered list
                // keep those moved bits.
                ColumnSelectionToNeedles(state);
                for (int r = 0; r < rows; r++)
                {
                    var rowBorder = border[r];
                    // The row flag is dropped for the same reason, and each needle's Selection bit
                    // is then set or cleared to match the border exactly.
                    filteredRows[r].IsRowSelected = false;
                    ChangeNeedles(filteredRows[r], (n, kind) => rowBorder[n] ? kind | SelectionKind.Selection : kind & ~SelectionKind.Selection);
                }
            }
        }

        public void ExecuteSelectionBorder(IStateFilter filter, SelectionBorderParameter param, bool withTransactionHandling = false, Guid transactionGroupId = default, bool isRackingMode = false)
            => ExecuteSelectionBorder(filter.GetFilteredRows(), param, withTransactionHandling, transactionGroupId, isRackingMode);

        #endregion

        #region Delete, insert, remove

        /// <summary>
        /// Deletes the selected needles and moves the rest in the direction given (into the gap).
        /// </summary>
        public void DeleteSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, Direction direction = Direction.None)
        {
            var state = StateOf(filteredRows);
            // Direction.None, the default, and an empty row list both leave the state untouched.
            // Otherwise the state's RemoveRangeOnSelection does the whole work.
            if (state == null || direction == Direction.None)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.StateData_SelectionDelete, withTransactionHandling, transactionGroupId))
            {
                state.RemoveRangeOnSelection(ToStateDirection(direction));
            }
        }

        public void DeleteSelection(IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, Direction direction = Direction.None)
            => DeleteSelection(filter.GetFilteredRows(), withTransactionHandling, transactionGroupId, direction);

        /// <summary>
        /// Inserts empty needles at the selection and moves the rest in the direction given,
        /// <paramref name="count"/> times.
        /// </summary>
        public void InsertSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, Direction direction = Direction.None, int count = 1)
        {
            var state = StateOf(filteredRows);
            if (state == null || direction == Direction.None)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.StateData_SelectionInsert, withTransactionHandling, transactionGroupId))
            {
                // A count below 1 runs no insertion but still opens and closes the unit.
                for (int i = 0; i < count; i++)
                {
                    state.InsertRangeOnSelection(ToStateDirection(direction));
                }
            }
        }

        public void InsertSelection(IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, Direction direction = Direction.None, int count = 1)
            => InsertSelection(filter.GetFilteredRows(), withTransactionHandling, transactionGroupId, mode, direction, count);

        public bool RemoveSelectedContent(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool doClearSelection = false, bool doResetSelectionData = true, bool considerRacking = false, RemoveSelectionRangeKind rangeKind = RemoveSelectionRangeKind.All, bool doDetermineControlDataToDesignRow = false)
        {
            var state = StateOf(filteredRows);
            if (state == null)
            {
                return false;
            }

            using (new TransactionUnit(TransactionId.StateData_RemoveSelectionContent, withTransactionHandling, transactionGroupId))
            {
                // The result of the shared RemoveSelectionContent is passed through; an empty row
                // list gives false.
                return RemoveSelectionContent(state, doClearSelection, doResetSelectionData, considerRacking, rangeKind, doDetermineControlDataToDesignRow);
            }
        }

        public bool RemoveSelectedContent(IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, bool doClearSelection = false, bool considerRacking = false, RemoveSelectionRangeKind rangeKind = RemoveSelectionRangeKind.All, bool doDetermineControlDataToDesignRow = false)
            => RemoveSelectedContent(filter.GetFilteredRows(), withTransactionHandling, transactionGroupId, doClearSelection, true, considerRacking, rangeKind, doDetermineControlDataToDesignRow);

        /// <summary>
        /// Any other direction, including None, maps to StateDirection.None.
        /// </summary>
        private static StateDirection ToStateDirection(Direction direction) => direction switch
        {
            Direction.Left => StateDirection.Left,
            Direction.Right => StateDirection.Right,
            Direction.Up => StateDirection.Up,
            Direction.Down => StateDirection.Down,
            _ => StateDirection.None,
        };

        #endregion

        #region Needles and rows of the selection

        /// <summary>
        /// The width after inserting <paramref name="count"/> needles at each selected area (each
        /// selected needle when duplicating): whether it stays within the pattern's maximum, and
        /// whether the pattern is not at its maximum already.
        /// </summary>
        public (bool, bool) CheckInsertSelectionForMaxNeedles(IReadOnlyList<IRowData> filteredRows, InsertMode mode, int count)
        {
            var state = StateOf(filteredRows);
            if (state == null)
            {
                return (false, false);
            }

            // Areas are always taken as one block here, whatever block setting the insert uses.
            // Example: selected columns 2 to 4 and 8 to 9 form the block (2, 8), so Duplicate with
            // count 2 adds 16 needles and Empty with count 2 adds 2. The first value compares
            // NrOfNeedles + added with ValueRanges.Pattern_MaxNeedles, the second only
            // NrOfNeedles.
            var areas = GetSelectedColumnAreas(filteredRows, true);
            int added = mode == InsertMode.Duplicate ? areas.Sum(a => a.Count) * count : areas.Count * count;
            return (state.NrOfNeedles + added <= ValueRanges.Pattern_MaxNeedles, state.NrOfNeedles < ValueRanges.Pattern_MaxNeedles);
        }

        public bool InsertNeedleSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true)
        {
            if (mode == InsertMode.Duplicate)
            {
                return DuplicateNeedleSelection(filteredRows, withTransactionHandling, transactionGroupId, insertAfter, considerRacking, count, isProcessSelectionAsBlock);
            }

            var state = StateOf(filteredRows);
            var areas = GetSelectedColumnAreas(filteredRows, isProcessSelectionAsBlock);
            // Without a selected needle, or with a count below 1, nothing happens and false comes
            // back.
            if (state == null || areas.Count == 0 || count < 1)
            {
                return false;
            }

            using (new TransactionUnit(TransactionId.StateData_InsertNeedle, withTransactionHandling, transactionGroupId))
            {
                // From the right, so the areas left of an insertion keep their indices.
                foreach (var area in areas.OrderByDescending(a => a.Start))
                {
                    // With insertAfter the anchor is the area's last needle, otherwise its first,
                    // and count needles go there once per area. Example: areas (2, 3) and (8, 2)
                    // with insertAfter and count 1 insert at needle 9 first, then at needle 4,
                    // whose index is still the same.
                    state.InsertNeedles(insertAfter ? area.Start + area.Count - 1 : area.Start, count, insertAfter, false, considerRacking);
                }
            }

            return true;
        }

        public bool DuplicateNeedleSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true)
        {
            var state = StateOf(filteredRows);
            var areas = GetSelectedColumnAreas(filteredRows, isProcessSelectionAsBlock);
            if (state == null || areas.Count == 0 || count < 1)
            {
                return false;
            }

            using (new TransactionUnit(TransactionId.StateData_InsertNeedle, withTransactionHandling, transactionGroupId))
            {
                foreach (var area in areas.OrderByDescending(a => a.Start))
                {
                    // Copies area.Count needles from area.Start to the index just past the area,
                    // or to its start, count times. Areas are again processed from the right.
                    state.DuplicateNeedles(area.Start, area.Count, insertAfter ? area.Start + area.Count : area.Start, count, true, considerRacking);
                }
            }

            return true;
        }

        public void InsertKwNeedlePairSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true)
        {
            // A pair is two needles: count pairs are 2 * count needles at a pair's border.
            if (mode == InsertMode.Duplicate)
            {
                DuplicateKwNeedlePairSelection(filteredRows, withTransactionHandling, transactionGroupId, insertAfter, considerRacking, count, isProcessSelectionAsBlock);
                return;
            }

            // Empty mode inserts 2 * count needles at each area, so count 3 gives 6 needles.
            // Duplicate mode passes count unchanged to DuplicateNeedleSelection.
            InsertNeedleSelection(filteredRows, withTransactionHandling, transactionGroupId, mode, insertAfter, considerRacking, count * 2, isProcessSelectionAsBlock);
        }

        public void DuplicateKwNeedlePairSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true)
            => DuplicateNeedleSelection(filteredRows, withTransactionHandling, transactionGroupId, insertAfter, considerRacking, count, isProcessSelectionAsBlock);

        /// <summary>
        /// Whether every selected column's Kw needle pair partner (the L1 column right of an L0
        /// column, the L0 column left of an L1 column) is selected too.
        /// </summary>
        public bool CheckSelectionForCompleteKwNeedlePairs(IStateDataBase state)
            => GetMissingKwPairPartners(state).All(partner => partner != null);

        /// <summary>
        /// Selects the missing partners of the selected Kw needle pair columns; false when a
        /// partner is not there (nothing is changed then) or nothing was missing.
        /// </summary>
        public bool ExtendColumnSelectionsForKwNeedlePairs(IStateDataBase state, Guid transactionGroupId)
        {
            // A null entry makes the whole extension fail before any column is touched, so a
            // partial pair selection is never written. The unit always gets true as its flag here,
            // with the caller's group id.
            var partners = GetMissingKwPairPartners(state);
            if (partners.Count == 0 || partners.Any(partner => partner == null))
            {
                return false;
            }

            using (new TransactionUnit(TransactionId.StateData_UpdateColumnSelection, true, transactionGroupId))
            {
                partners.ForEach(partner => partner.IsColumnSelected = true);
            }

            return true;
        }

        /// <summary>
        /// The unselected partner columns of the selected pair columns; null for a partner that is
        /// missing (the pattern's edge or a column of no pair).
        /// </summary>
        private static List<IColumnData> GetMissingKwPairPartners(IStateDataBase state)
        {
            var columns = state.Columns;
            var missing = new List<IColumnData>();
            for (int c = 0; c < columns.Count; c++)
            {
                if (!columns[c].IsColumnSelected)
                {
                    continue;
                }

                var layer = KwLayerOf(columns[c]);
                // partnerIndex is -1 for a layer other than L0 or L1. A column with no layer value
                // is skipped just below and counts neither as missing nor as incomplete.
                int partnerIndex = layer == KwLayer.L0 ? c + 1 : layer == KwLayer.L1 ? c - 1 : -1;
                if (layer == null)
                {
                    continue;
                }

                // Example: column 4 is L0 and selected and column 5 is L1 and unselected, so
                // column 5 is added. Column 0 as L1 has partner index -1, so null is added, and a
                // neighbour of the wrong layer also adds null.
                var partner = partnerIndex >= 0 && partnerIndex < columns.Count ? columns[partnerIndex] : null;
                if (partner != null && KwLayerOf(partner) == (layer == KwLayer.L0 ? KwLayer.L1 : KwLayer.L0))
                {
                    if (!partner.IsColumnSelected)
                    {
                        missing.Add(partner);
                    }
                }
                else
                {
                    missing.Add(null);
                }
            }

            return missing;
        }

        private static KwLayer? KwLayerOf(IColumnData column) => column.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;

        public void InsertRowSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, bool insertAbove = true, int count = 1, bool isProcessSelectionAsBlock = true, bool doDetermineControlDataToDesignRow = false)
        {
            if (mode == InsertMode.Duplicate)
            {
                // Duplicating always copies the rows' control data, since isCopyControlData is
                // passed as true.
                DuplicateRowSelection(filteredRows, withTransactionHandling, transactionGroupId, insertAbove, true, count, isProcessSelectionAsBlock);
                return;
            }

            var state = StateOf(filteredRows);
            // Areas are runs of RowIndex values, so selected filtered rows 3, 4 and 7 give (3, 2)
            // and (7, 1); as a block they give (3, 5), which also covers rows 5 and 6.
            var areas = GetSelectedRowAreas(filteredRows, isProcessSelectionAsBlock);
            if (state == null || areas.Count == 0 || count < 1)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.StateData_InsertRow, withTransactionHandling, transactionGroupId))
            {
                // From the last rows, so the areas below an insertion keep their indices.
                foreach (var area in areas.OrderByDescending(a => a.Start))
                {
                    // With insertAbove the anchor is the area's last row, otherwise its first, and
                    // count rows are inserted per area.
                    state.InsertRows(insertAbove ? area.Start + area.Count - 1 : area.Start, count, insertAbove, false, false);
                }

                // For a module state the design symbols are determined again inside the same unit,
                // once all rows are in; other state types skip this.
                if (state is IModuleStateData moduleStateData)
                {
                    var determineDesignSymbols = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
                    determineDesignSymbols.Module = moduleStateData.Module;
                    determineDesignSymbols.Determine(false, doDetermineControlDataToDesignRow);
                }
            }
        }

        public void DuplicateRowSelection(IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool insertAbove = true, bool isCopyControlData = true, int count = 1, bool isProcessSelectionAsBlock = true)
        {
            var state = StateOf(filteredRows);
            var areas = GetSelectedRowAreas(filteredRows, isProcessSelectionAsBlock);
            if (state == null || areas.Count == 0 || count < 1)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.StateData_InsertRow, withTransactionHandling, transactionGroupId))
            {
                foreach (var area in areas.OrderByDescending(a => a.Start))
                {
                    // Copies area.Count rows from area.Start to the index just past the area, or
                    // to its start, count times. Control data comes along when isCopyControlData
                    // is set.
                    state.DuplicateRows(area.Start, area.Count, insertAbove ? area.Start + area.Count : area.Start, count, true, isCopyControlData);
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// All rows are taken to belong to the state of the first one; an empty list gives null.
        /// </summary>
        private static IStateDataBase StateOf(IReadOnlyList<IRowData> rows) => rows.Count > 0 ? rows[0].State : null;

        /// <summary>
        /// Per row of <paramref name="rows"/> and needle of the state: selected by its row, its
        /// column or itself.
        /// </summary>
        private static bool[][] GetSelectionMask(IReadOnlyList<IRowData> rows)
        {
            var state = StateOf(rows);
            // The mask width is the state's column count, so a needle beyond the row's selection
            // data counts only through its row or column. Empty rows give an empty mask.
            var columnSelected = state?.Columns.Select(column => column.IsColumnSelected).ToArray() ?? Array.Empty<bool>();
            return rows.Select(row =>
            {
                var needles = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                return Enumerable.Range(0, columnSelected.Length)
                    .Select(n => row.IsRowSelected || columnSelected[n] || (n < needles.Length && (needles[n] & SelectionKind.Selection) != 0))
                    .ToArray();
            }).ToArray();
        }

        /// <summary>
        /// Sets each needle's selection kind of the row to what <paramref name="change"/> gives
        /// for it (needle index, old kind); the row is written only when something changed.
        /// </summary>
        private static void ChangeNeedles(IRowData row, Func<int, SelectionKind, SelectionKind> change)
        {
            // The writable selection array is edited in place, and Set is called only when some
            // kind changed, so a pass that changes nothing writes nothing.
            var needles = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
            bool changed = false;
            for (int n = 0; n < needles.Length; n++)
            {
                var kind = change(n, needles[n]);
                if (kind != needles[n])
                {
                    needles[n] = kind;
                    changed = true;
                }
            }

            if (changed)
            {
                row.Set(NeedleDataKind.Selection, needles);
            }
        }

        /// <summary>
        /// The selected columns become selected needles of every row of the state.
        /// </summary>
        private static void ColumnSelectionToNeedles(IStateDataBase state)
        {
            // This works on every row of the state, not only a filtered list, and then clears all
            // column flags. With no column selected it returns at once.
            var selectedColumns = state.Columns.Where(column => column.IsColumnSelected).Select(column => column.ColumnIndex).ToHashSet();
            if (selectedColumns.Count == 0)
            {
                return;
            }

            state.Rows.ForEach(row => ChangeNeedles(row, (n, kind) => selectedColumns.Contains(n) ? kind | SelectionKind.Selection : kind));
            state.Columns.ForEach(column => column.IsColumnSelected = false);
        }

        private static void RowAndColumnSelectionToNeedles(IReadOnlyList<IRowData> rows, IStateDataBase state)
        {
            // Columns are handled first. Then each selected row of the list gives all its needles
            // the Selection bit and loses its flag, so afterwards the needles alone carry these
            // rows' selection.
            ColumnSelectionToNeedles(state);
            foreach (var row in rows.Where(row => row.IsRowSelected))
            {
                row.IsRowSelected = false;
                ChangeNeedles(row, (n, kind) => kind | SelectionKind.Selection);
            }
        }

        /// <summary>
        /// The runs of needle columns that hold a selected needle of the rows (selected columns
        /// included); as a block, one run from the first to the last.
        /// </summary>
        private static List<(int Start, int Count)> GetSelectedColumnAreas(IReadOnlyList<IRowData> rows, bool asBlock)
        {
            var selected = GetSelectionMask(rows);
            int needles = selected.Length > 0 ? selected[0].Length : 0;
            // A column counts when any given row's mask is true there, so selected rows and
            // columns count as well.
            var columns = Enumerable.Range(0, needles).Select(n => selected.Any(row => row[n])).ToArray();
            return Runs(columns, asBlock);
        }

        /// <summary>
        /// The runs of rows (by row index) that are selected or hold a selected needle.
        /// </summary>
        private static List<(int Start, int Count)> GetSelectedRowAreas(IReadOnlyList<IRowData> rows, bool asBlock)
        {
            var selected = GetSelectionMask(rows);
            var state = StateOf(rows);
            var byIndex = new bool[state?.NrOfRows ?? 0];
            for (int r = 0; r < rows.Count; r++)
            {
                // The flags are indexed by RowIndex over the state's rows, and a row index at or
                // past NrOfRows is ignored.
                if (rows[r].RowIndex < byIndex.Length && selected[r].Any(s => s))
                {
                    byIndex[rows[r].RowIndex] = true;
                }
            }

            return Runs(byIndex, asBlock);
        }

        private static List<(int Start, int Count)> Runs(bool[] flags, bool asBlock)
        {
            var runs = new List<(int Start, int Count)>();
            // Example: F T T F T gives (1, 2) and (4, 1); as a block it becomes (1, 4), which
            // spans the unselected index 3. All false gives an empty list.
            for (int i = 0; i < flags.Length; i++)
            {
                if (!flags[i])
                {
                    continue;
                }

                int start = i;
                // The outer loop's i++ then steps over the false flag that ended this run.
                while (i < flags.Length && flags[i])
                {
                    i++;
                }

                runs.Add((start, i - start));
            }

            if (asBlock && runs.Count > 1)
            {
                var last = runs[runs.Count - 1];
                runs = new List<(int Start, int Count)> { (runs[0].Start, last.Start + last.Count - runs[0].Start) };
            }

            return runs;
        }

        #endregion
    }
}
