/*
 * Handles size and structure edits to a state's grid of rows and needle columns, and publishes the
 * changes that build up while doing so. Removing or adding rows and removing needles updates the
 * shared `rows`, `rowsById`, `columns` and `nrOfNeedles` state, then renumbers what follows. Row
 * edits build a new list and assign it to `rows`, rather than changing the old list in place. When
 * `IsUndoAbility` is set and the current transaction task is open, each edit records a data object
 * holding a topic, the indices and the affected items. Edits flag the pending `changeReport`, and
 * `UpdateTransactionClient` later publishes that report, sets the modified state if needed and
 * starts a new report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.NativeExtensions;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using static Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage;

namespace Phx.Components.Data.PatternData.State {
    internal abstract partial class StateDataBase : IStateDataBase {

        public virtual void RemoveNeedles( IEnumerable<IColumnData> deleteNeedles, bool considerRacking = false) {

            // The input is turned into a list once because it is read several times below. An
            // empty input returns before any transaction, buffer change or size event.
            var deleteNeedleList = deleteNeedles.ToList();
            if (!deleteNeedleList.Any()) { return; }

            // Indices keep the caller's order. Only the int overload sorts them first.
            var columnIndices = deleteNeedleList.Select(columnData => columnData.ColumnIndex).ToList();
            var partiallyLoaded = considerRacking;
            var transactionTask = TransactionManagerAccess.Instance?.Current;
            ITaskItemDataObject transactionDataObject = null;

            // An undo record is built only when undo is enabled and a current task exists and is
            // open. Otherwise the needles are removed with nothing recorded.
            if (IsUndoAbility && transactionTask != null && transactionTask.IsOpened) {
                transactionDataObject = transactionTask.CreateDataObjectElement(this);
                transactionDataObject.Type = TransactionModification.Removed;
                transactionDataObject.Reference = this;
                transactionDataObject.Parameters.Add(TransactionChangedTopic.Columns);
                transactionDataObject.Parameters.Add(columnIndices);
                transactionDataObject.Parameters.Add(deleteNeedleList);
                transactionDataObject.Parameters.Add(partiallyLoaded);
                var firstIncludedColumn = columnIndices[0];
                // The copied range runs from the first listed index to the last, gaps included.
                // For indices 3, 4, 5 it is 3 needles starting at 3; for 2 and 6 it is 5 needles
                // starting at 2.
                var nrOfNeedlesToBeRemoved = (columnIndices[columnIndices.Count - 1] - columnIndices[0]) + 1;
                TransactionManagerAccess.Instance.CloseTask();
                // The copy of the removed needles must be taken here, before the columns and row
                // data are removed below, because it reads them from the rows as they still are.
                var deletedNeedles = CopyNeedles(firstIncludedColumn, nrOfNeedlesToBeRemoved, partiallyLoaded);
                transactionDataObject.Parameters.Add(deletedNeedles);
                TransactionManagerAccess.Instance.OpenTask();
            }

            foreach (var needleData in deleteNeedleList) {
                // Each entry is cast to `ColumnData`, so another `IColumnData` implementation
                // throws `InvalidCastException` here.
                this.columns.Remove((ColumnData)needleData);
            }
            this.nrOfNeedles -= deleteNeedleList.Count;
            // The default needle buffers are sized again to the reduced needle count so they match
            // the new width.
            defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);

            // Each row drops its own needle data at the same indices, with the racking flag passed
            // through.
            foreach (var row in rows) {
                row.RemoveNeedles(columnIndices, partiallyLoaded);
            }
            // Column numbers are 1-based and are reassigned from the lowest removed index up.
            // Columns before it keep their numbers.
            RenumberNeedleBarRowNumbers(columnIndices.Min());
            if (transactionDataObject != null) {
                // The record is added to the task only after the removal has finished.
                transactionTask.Add(transactionDataObject);
            }

            var args = new StateSizeChangedArgument { OldColumns = deleteNeedleList };
            this.OnSizeChanged(args);
        }

        public void RemoveNeedles(IEnumerable<int> indexes, bool considerRacking = false) {
            var idxList = new List<int>(indexes);
            idxList.Sort();
            List<IColumnData> selectedCd = new List<IColumnData>();
            // The columns are collected in ascending index order, so the overload above sees a
            // list that starts at the lowest index.
            for (int i = 0; i < idxList.Count; i++) {
                selectedCd.Add(columns[idxList[i]]);
            }
            this.RemoveNeedles(selectedCd, considerRacking);
        }

        /// <summary>
        ///  Removed eine einzelne Reihe aus dem State.
        /// </summary>
        public void RemoveRow(IRowData rowData) {
            this.RemoveRows(rowData.RowIndex, 1);
        }

        /// <summary>
        /// Positions outside the row list are skipped without error. A negative `rowIndex` collects
        /// nothing, and the overload then returns early with no event.
        /// </summary>
        public virtual void RemoveRows(int rowIndex, int count) {
            var rowsToRemove = new List<IRowData>();
            for (int i = 0; i < count; i++) {
                if (rowIndex >= 0 && rowIndex + i < rows.Count) {
                    rowsToRemove.Add(rows[rowIndex + i]);
                }
            }
            this.RemoveRows(rowsToRemove);
        }

        public virtual void RemoveRows(IEnumerable<IRowData> deleteRows) {
            if (deleteRows == null) {
                return;
            }
            // Deletion works on a copy of the list, which replaces `rows` only after all removals
            // are done.
            var localRows = rows.ToList();

            var sortedRowsToDelete = deleteRows.OrderBy(data => data.RowIndex).ToArray();

            if (sortedRowsToDelete.Length == 0) {
                return;
            }
            var rowIndices = new int[sortedRowsToDelete.Length];

            // When renumbering is enabled, each row's `RowIndex` is used as its position.
            // Otherwise the position is found by looking the row up in the list. A row not in the
            // list gives -1, and the check below then fails with an argument exception from the
            // list.
            if (isRenumberRowsEnabled) {
                for (int zeile = 0; zeile < rowIndices.Length; zeile++) {
                    rowIndices[zeile] = sortedRowsToDelete[zeile].RowIndex;
                }
            }
            else {
                for (int zeile = 0; zeile < rowIndices.Length; zeile++) {
                    rowIndices[zeile] = localRows.IndexOf((RowData)sortedRowsToDelete[zeile]);
                }
            }
            // A row whose reported `RowIndex` differs from its position in the list stops the
            // whole delete with `IndexOutOfRangeException` before anything has been removed.
            for (int zeile = 0; zeile < sortedRowsToDelete.Length; zeile++) {
                if (localRows[rowIndices[zeile]].RowIndex != rowIndices[zeile]) {
                    throw new IndexOutOfRangeException("Fehler bei Remove Row: Row Index nicht konsistent");
                }
            }
            System.Array.Sort(rowIndices);
            if (TraceSwitch.Enabled) {
                Trace.TraceInformation("sortedRowsToDelete: {0}; rowIndices: {1}", string.Join(",", sortedRowsToDelete.Select(r => r.RowIndex.ToString(NumberFormatInfo.InvariantInfo))), string.Join(",", rowIndices.Select(idx => idx.ToString(NumberFormatInfo.InvariantInfo))));
            }
            // Removal runs from the highest index down so the lower indices still point at the
            // same rows. For 2 and 5, removing 5 first leaves index 2 unchanged.
            for (int dIdx = rowIndices.Length - 1; dIdx >= 0; dIdx--) {
                localRows.RemoveAt(rowIndices[dIdx]);
            }
            foreach (var rowData in sortedRowsToDelete) {
                this.rowsById.Remove(rowData.RowId);
            }
            rows = localRows;
            if (rows.Any()) {
                // Renumbering starts at the first deleted position, limited to the new last row.
                // With 10 rows and 8, 9 deleted, 8 rows remain and renumbering starts at min(8, 7)
                // = 7.
                var minDelRowIdx = Math.Min(rowIndices[0], rows.Count - 1);
                RenumberRows(minDelRowIdx);
            }

            var transactionTask = TransactionManagerAccess.Instance?.Current;
            // The undo record holds the sorted positions and the removed row objects, so the rows
            // can be put back at those positions.
            if (IsUndoAbility && transactionTask != null && transactionTask.IsOpened) {
                var transactionDataObject = transactionTask.CreateDataObjectElement(this);
                transactionDataObject.Type = TransactionModification.Removed;
                transactionDataObject.Reference = this;
                transactionDataObject.Parameters.Add(TransactionChangedTopic.Rows);
                transactionDataObject.Parameters.Add(rowIndices);
                transactionTask.Add(transactionDataObject);
                transactionDataObject.Parameters.Add(sortedRowsToDelete);
            }

            var args = new StateSizeChangedArgument { OldRows = sortedRowsToDelete };
            this.OnSizeChanged(args);
        }
        public virtual void RemoveRows(IEnumerable<int> indexes) {
            var idxList = new List<int>(indexes);
            idxList.Sort();
            List<IRowData> selectedRows = new List<IRowData>();
            // Rows are collected from the highest index down, but the overload sorts them by
            // `RowIndex` again, so this order does not affect the result.
            for (int i = idxList.Count - 1; i >= 0; i--) {
                selectedRows.Add(rows[idxList[i]]);
            }
            this.RemoveRows(selectedRows);
        }

        /// <summary>
        /// `area` maps a row index to the column spans selected in that row. The method returns
        /// false, an empty rect and empty maps when `area` is null or empty.
        /// </summary>
        public bool GetBoundariesOfArea(Dictionary<int, List<PhxSpan<int>>> area, out Rect boundingRect, out Dictionary<int, PhxSpan<int>> widthOfRows, out Dictionary<int, PhxSpan<int>> heightOfColumns) {
            int minRow = int.MaxValue;
            int maxRow = int.MinValue;
            int minColumn = int.MaxValue;
            int maxColumn = int.MinValue;
            heightOfColumns = new Dictionary<int, PhxSpan<int>>();
            widthOfRows = new Dictionary<int, PhxSpan<int>>();
            if (area == null || area.Count == 0) {
                boundingRect = new Rect();
                return false;
            }
            foreach (var rowIdx in area.Keys) {
                minRow = Math.Min(rowIdx, minRow);
                maxRow = Math.Max(rowIdx, maxRow);
                int minXInRow = int.MaxValue;
                int maxXInRow = int.MinValue;
                foreach (var xSpan in area[rowIdx]) {
                    minColumn = Math.Min(xSpan.Start, minColumn);
                    // A span covers `Start` to `Start + Count - 1`. For Start 3 and Count 4 that
                    // is columns 3 to 6.
                    maxColumn = Math.Max(xSpan.Start + xSpan.Count - 1, maxColumn);
                    minXInRow = Math.Min(xSpan.Start, minXInRow);
                    maxXInRow = Math.Max(xSpan.Start + xSpan.Count - 1, maxXInRow);
                    for (int x = xSpan.Start; x < xSpan.Start + xSpan.Count; x++) {
                        if (!heightOfColumns.ContainsKey(x)) {
                            heightOfColumns[x] = new PhxSpan<int> {
                                Start = rowIdx,
                                Count = 1
                            };
                        }
                        else {
                            // A column's height grows to cover every row it appears in, gaps
                            // included. For existing Start 2, Count 1 and a new row 5, start = 2
                            // and count = max(2, 5) - 2 + 1 = 4, covering rows 2 to 5.
                            var start = Math.Min(heightOfColumns[x].Start, rowIdx);
                            var count = Math.Max(heightOfColumns[x].Count + heightOfColumns[x].Start - 1, rowIdx) - start + 1;
                            heightOfColumns[x] = new PhxSpan<int> {
                                Start = start,
                                Count = count
                            };
                        }
                    }
                }
                // A row's width runs from its leftmost span start to its rightmost span end, gaps
                // included. Spans (1, 2) and (6, 1) give Start 1, Count 6.
                if (!widthOfRows.ContainsKey(rowIdx)) {
                    widthOfRows[rowIdx] = new PhxSpan<int>{
                        Start = minXInRow,
                        Count = maxXInRow - minXInRow + 1
                    };
                }
            }
            // The far corner is exclusive. A single row 2 with columns 3 to 6 gives a rect from
            // (3, 2) to (7, 3), which is 4 wide and 1 high.
            boundingRect = new Rect(new Point(minColumn, minRow), new Point(maxColumn + 1, maxRow + 1));
            return true;
        }

        /// <summary>
        /// Builds a separate pattern element `countNeedle` needles wide and as high as this state.
        /// Each source row copies its needle range into the target row with the same index.
        /// </summary>
        public IPatternElementData CopyNeedles(int startNeedle, int countNeedle, bool considerRacking) {
            var copiedElement = new PatternElementData();
            copiedElement.CreatePatternElement(countNeedle, NrOfRows);
            for (int rowIdx = 0; rowIdx < NrOfRows; rowIdx++) {
                var sourceRow = rows[rowIdx];
                var targetRow = copiedElement.StateData.GetRowByIndex(rowIdx);
                sourceRow.CopyNeedles(startNeedle, countNeedle, considerRacking, targetRow);
            }
            return copiedElement;
        }

        public void PasteNeedles(IPatternElementData patternElement, int startNeedle, bool considerRacking) {
            var nrOfPasteNeedles = patternElement.StateData.NrOfNeedles;
            // The element's row count must equal this state's row count. A mismatch throws before
            // any row is pasted.
            if (patternElement.StateData.NrOfRows != NrOfRows) {
                throw new Exception("StateData.Sizing.cs PasteNeedles(): PatternElement has not same height as pattern!");
            }
            for (int rowIdx = 0; rowIdx < NrOfRows; rowIdx++) {
                // Rows of the element that are not `RowData` are skipped. Each other row pastes
                // all of the element's needles, starting from its own needle 0, at `startNeedle`
                // in the matching target row.
                if (patternElement.StateData.GetRowByIndex(rowIdx) is RowData sourceRow) {
                    var targetRow = rows[rowIdx];
                    PasteNeedles(0, startNeedle, nrOfPasteNeedles, considerRacking, sourceRow, targetRow, true);
                }
            }
        }

        internal IRowData AddRow(IRowData source) {
            // The new row starts unattached, gets a copy of the source's content, and is then
            // marked as attached.
            var addRow = CreateUnattachedRow();
            source.CopyTo(addRow, true);
            addRow.IsUnattachedRow = false;

            var newId = GetNextUniqueRowId();
            addRow.RowId = newId;
            // Row numbers are 1-based, and the new row is appended, so its number is the old count
            // plus one.
            addRow.RowNumber = this.rows.Count + 1;

            var localRows = this.rows.ToList();

            var transactionTask = TransactionManagerAccess.Instance?.Current;
            // The record is tagged "Default" and holds the new row object, so undo can find and
            // remove it.
            if (this.IsUndoAbility && transactionTask != null && transactionTask.IsOpened) {
                var transactionDataObject = transactionTask.CreateDataObjectElement(this);
                transactionDataObject.Type = TransactionModification.Added;
                transactionDataObject.Reference = this;
                transactionDataObject.Parameters.Add(TransactionChangedTopic.Rows);
                transactionDataObject.Parameters.Add("Default");
                transactionDataObject.Parameters.Add(addRow);
                transactionTask.Add(transactionDataObject);
            }

            localRows.Add(addRow);
            this.rowsById[newId] = addRow;
            this.rows = localRows;

            var args = new StateSizeChangedArgument { NewRows = new[] { addRow } };
            this.OnSizeChanged(args);

            return addRow;
        }
        /// <summary>
        /// The base version only sets the size-change flag on the pending report, if one exists.
        /// Overrides can use the argument.
        /// </summary>
        internal virtual void OnSizeChanged(StateSizeChangedArgument stateSizeChangedArgument) {
            if (ChangeReport != null) {
                ChangeReport.Kind |= ChangeKind.SizeChanged;
            }
        }

        /// <summary>
        /// Adds one column to a list of column spans sorted by start. A column already inside a
        /// span changes nothing. A column next to a span extends that span. A column in a gap, or
        /// past the last span, becomes a new span of 1 in sorted position.
        /// </summary>
        private static void InsertInSpan(List<PhxSpan<int>> xspans, int xinsert) {
            xspans.Sort(CompareSpansByStart);
            if (xspans.Count == 0) {
                var span = new PhxSpan<int> {
                    Start = xinsert,
                    Count = 1
                };
                xspans.Add(span);
                return;
            }
            for (var i = 0; i < xspans.Count; i++) {
                var span = xspans[i];
                if (span.Start <= xinsert && span.Start + span.Count > xinsert) {
                    break;
                }
                if (span.Start - 1 == xinsert) {
                    span.Count++;
                    span.Start--;
                    xspans[i] = span;
                    if (i > 0) {
                        var prevSpan = xspans[i - 1];
                        if (prevSpan.Start + prevSpan.Count == span.Start) {
                            prevSpan.Count += span.Count;
                            xspans[i - 1] = prevSpan;
                            xspans.Remove(span);
                            break;
                        }
                    }
                    break;
                }
                else if (span.Start + span.Count == xinsert) {
                    // A column right after a span extends it and merges it with the next span if
                    // they now touch. Spans (Start 2, Count 3) and (Start 6, Count 2) with column
                    // 5 become one span, Start 2, Count 6.
                    span.Count++;
                    xspans[i] = span;
                    if (i + 1 < xspans.Count) {
                        var nextSpan = xspans[i + 1];
                        if (span.Start + span.Count == nextSpan.Start) {
                            span.Count += nextSpan.Count;
                            xspans[i] = span;
                            xspans.Remove(nextSpan);
                            break;
                        }
                    }
                    break;
                }
                else if (span.Start - 1 > xinsert) {
                    var newSpan = new PhxSpan<int> {
                        Start = xinsert,
                        Count = 1
                    };
                    xspans.Insert(i, newSpan);
                    break;
                }
                else if (i + 1 == xspans.Count && span.Start + span.Count < xinsert) {
                    var newSpan = new PhxSpan<int> {
                        Start = xinsert,
                        Count = 1
                    };
                    xspans.Insert(i + 1, newSpan);
                    break;
                }
            }
        }

        private static int CompareSpansByStart(PhxSpan<int> span1, PhxSpan<int> span2) {
            return span1.Start.CompareTo(span2.Start);
        }

        /// <summary>
        /// Gives each column from `column` onward the 1-based number `index + 1`.
        /// </summary>
        protected void RenumberNeedleBarRowNumbers(int column) {
            for (int izeile = column; izeile < columns.Count; ++izeile) {
                columns[izeile].ColumnNumber = izeile + 1;
            }
        }

        /// <summary>
        /// The start index is limited to the range 0 to Count - 1. With no rows it becomes 0.
        /// Nothing is renumbered unless renumbering is enabled.
        /// </summary>
        protected void RenumberRows(int rowIndex) {
            if (rowIndex >= rows.Count) {
                rowIndex = rows.Count - 1;
            }
            if (rowIndex < 0) {
                rowIndex = 0;
            }
            if (isRenumberRowsEnabled) {
                RenumberCdRowNumbers(rowIndex);
                // Visual row numbers are updated except for `TechnicStateData`,
                // `ExpandedStateData` and states flagged `IsIgnoreRenumberCdRowNumberVisuals`.
                if (!(this is TechnicStateData) && !(this is ExpandedStateData) && (true /* this.StateKind != StateKind.McProductionState: other version, no such member here */) && !(this.IsIgnoreRenumberCdRowNumberVisuals)) {
                    UpdateVisualRowNumbers(rowIndex);
                }
                // For a pattern element that holds an MC jacquard pattern, the shared jacquard
                // service also renumbers this state, using the element's start line, ending line,
                // step width and ending-line setting.
                if (this is IPatternElementStateData patternElementStateData && patternElementStateData.PatternElement is IMcJacquardPatternElementData mcJacquardPattern) {
                    var workSharedStorageMcJacquard = Phx.DependencyInjectionFactory.GetInstance<IMcJacquard>();
                    workSharedStorageMcJacquard.Renumber(patternElementStateData, mcJacquardPattern.JacquardStartLine, mcJacquardPattern.JacquardEndingLine, mcJacquardPattern.JacquardStepWidth, mcJacquardPattern.JacquardUseEndingLine);
                }
            }
        }

        private void RenumberCdRowNumbers(int rowIndex) {
            if (rowIndex >= rows.Count) {
                rowIndex = rows.Count - 1;
            }
            if (rowIndex < 0) {
                rowIndex = 0;
            }
            var transactionTask = TransactionManagerAccess.Instance?.Current;
            // Inside an open undo task, every row from the start index is set through the
            // `RowNumber` property. The other branch writes the `rowNumber` member only where the
            // value differs and reports the changes to the change report itself.
            if (IsUndoAbility && transactionTask != null && transactionTask.IsOpened) {
                for (int izeile = rowIndex; izeile < rows.Count; ++izeile) {
                    rows[izeile].RowNumber = izeile + 1;
                }
            }
            else {
                var somethingChanged = false;
                int firstModifiedRowIndex = -1;
                var modifiedRange = new List<(int firstInclusive, int firstExcluded)>(1);
                // Runs of changed rows are collected as ranges whose end is exclusive. Starting at
                // 0, with rows 2, 3 and 5 wrong, the ranges are (2, 4) and (5, 6), so rows 2, 3
                // and 5 are reported.
                for (int izeile = rowIndex; izeile < rows.Count; izeile++) {
                    if (rows[izeile].rowNumber != izeile + 1) {
                        rows[izeile].rowNumber = izeile + 1;
                        somethingChanged = true;
                        if (firstModifiedRowIndex < 0) {
                            firstModifiedRowIndex = izeile;
                        }
                    }
                    else if (firstModifiedRowIndex >= 0) {
                        modifiedRange.Add((firstModifiedRowIndex, izeile));
                        firstModifiedRowIndex = -1;
                    }
                }
                if (firstModifiedRowIndex >= 0) {
                    // A run that reaches the last row is closed at the row count.
                    modifiedRange.Add((firstModifiedRowIndex, rows.Count));
                }
                if (somethingChanged) {
                    // The report is locked while its flags and sets are updated, so these
                    // additions are made together under the lock.
                    lock (changeReport) {
                        changeReport.Kind |= ChangeKind.RowChanged;
                        changeReport.ChangedRowDataProperty.Add(RowDataProperty.RowNumber);
                        foreach (var modRange in modifiedRange) {
                            for (int izeile = modRange.firstInclusive; izeile < modRange.firstExcluded; izeile++) {
                                changeReport.ChangedRows.Add(izeile);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a map from each row's `RowIndex` to the column spans collected for that row.
        /// </summary>
        private Dictionary<int, List<PhxSpan<int>>> MakeAreaFromSelection() {
            var area = new Dictionary<int, List<PhxSpan<int>>>();
            foreach (var rowData in rows) {
                var rowIdx = rowData.RowIndex;
                var resting = (NeedleDataBase<SelectionKind>)rowData.GetOrDefault(NeedleDataKind.Selection);
                var previousWasSelectedResting = false /* resting[0].HasFlag(SelectionKind.Rest): other version, no such member here */;
                var selectStartNeedle = 0;
                var selectNeedleCount = 0;
                for (int i = 0; i < NrOfNeedles; i++) {
                    if (previousWasSelectedResting) {
                        if (false /* resting[i].HasFlag(SelectionKind.Rest): other version, no such member here */) {
                            ++selectNeedleCount;
                        }
                        else {
                            if (!area.ContainsKey(rowIdx)) {
                                area[rowIdx] = new List<PhxSpan<int>>{
                                    new PhxSpan<int> {
                                        Start = selectStartNeedle,
                                        Count = selectNeedleCount
                                    }
                                };
                            }
                            else {
                                area[rowIdx].Add(new PhxSpan<int> {
                                    Start = selectStartNeedle,
                                    Count = selectNeedleCount
                                });
                            }
                            selectNeedleCount = 0;
                        }
                    }
                    else if (false /* resting[i].HasFlag(SelectionKind.Rest): other version, no such member here */) {
                        selectStartNeedle = i;
                        ++selectNeedleCount;
                    }
                    previousWasSelectedResting = false /* resting[i].HasFlag(SelectionKind.Rest): other version, no such member here */;
                }
                if (previousWasSelectedResting) {
                    if (!area.ContainsKey(rowIdx)) {
                        area[rowIdx] = new List<PhxSpan<int>>{
                            new PhxSpan<int> {
                                Start = selectStartNeedle,
                                Count = selectNeedleCount
                            }
                        };
                    }
                    else {
                        area[rowIdx].Add(new PhxSpan<int> {
                            Start = selectStartNeedle,
                            Count = selectNeedleCount
                        });
                    }
                }
            }
            return area;
        }


        /// <summary>
        /// Liefert eine farbige Miniaturansicht des States.
        /// </summary>
        /// <param name="thumbnailDimension">Ausgabebildgrösse.</param>
        public virtual BitmapSource CreateColorThumbnail(Dimension<int> thumbnailDimension) {
            // The thumbnail generator comes from the dependency injection factory and is given
            // this state and the requested width and height.
            var generator = Phx.DependencyInjectionFactory.GetInstance<IStateColorThumbnail>();
            return generator.CreateThumbnail(this, thumbnailDimension.Width, thumbnailDimension.Height);
        }

        /// <summary>
        /// Liefert ein Miniaturansicht der <type>PatternData</type>.
        /// </summary>
        /// <param name="thumbnailDimension">Dimension of resulting thumbnail</param>
        public virtual BitmapSource CreateThumbnail(Dimension<int> thumbnailDimension) {
            // The generator is disposed when the method returns, after the bitmap has been
            // created. A null filter is passed with the state.
            using var generator = Phx.DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
            generator.SetStateAndFilter(this, null);
            return generator.CreateThumbnail(thumbnailDimension.Width, thumbnailDimension.Height);
        }

        /// <summary>
        /// Liefert ein Miniaturansicht der <type>PatternData</type>.
        /// </summary>
        /// <param name="zoom">Zoom-Faktor (absolut, nicht prozentual); mindestens 1</param>
        /// <param name="maxCx">Maximale Breite der Miniaturgrafik in Pixel</param>
        /// <param name="maxCy">Maximale Höne der Miniaturgrafik in Pixel</param>
        public virtual BitmapSource CreateThumbnail(int zoom, int maxCx, int maxCy) {
            using var generator = Phx.DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
            // A zoom below 1 is raised to 1, so zero or negative values give an unscaled
            // thumbnail.
            if (zoom < 1) {
                zoom = 1;
            }
            generator.SetStateAndFilter(this, null);
            return generator.CreateThumbnail(zoom, maxCx, maxCy);
        }

        #region IStateData

        /// <summary>
        /// Publishes the changes collected since the last call. The order is: transaction hook,
        /// used-information update, selection flag reset, change event, modified flag, then a new
        /// empty report.
        /// </summary>
        public virtual void UpdateTransactionClient() {
            // Decides whether the collected changes alter content rather than only selection. Size
            // changes, needle data other than `Selection`, row or column properties other than
            // their selected flags, and control or default control data changes all count.
            bool IsReallyModified() {
                if ((changeReport.Kind & ChangeKind.SizeChanged) == ChangeKind.SizeChanged) {
                    return true;
                }
                if ((changeReport.Kind & ChangeKind.NeedleDataChanged) == ChangeKind.NeedleDataChanged) {
                    foreach (var CDK in changeReport.ChangedNeedleData) {
                        if ((CDK != NeedleDataKind.Selection)
                            && (true /* CDK != NeedleDataKind.SelectionPullswitch: other version, no such member here */)
                            && (true /* CDK != NeedleDataKind.PullswitchControl: other version, no such member here */)
                            && (true /* CDK != NeedleDataKind.FadeMode___SystemMC1__: other version, no such member here */)
                            && (true /* CDK != NeedleDataKind.AdvancedActions_Mc1SP81_NextGenJacquard: other version, no such member here */)
                            && (true /* CDK != NeedleDataKind.AdvancedActions_Mc1SP82_NextGenJacquard: other version, no such member here */)
                            && (true /* CDK != NeedleDataKind.AdvancedActions_Mc1SP83_NextGenJacquard: other version, no such member here */)
                           ) {
                            return true;
                        }
                    }
                }
                if ((changeReport.Kind & ChangeKind.RowChanged) == ChangeKind.RowChanged) {
                    foreach (var rdp in changeReport.ChangedRowDataProperty) {
                        if (rdp != RowDataProperty.IsRowSelected) {
                            return true;
                        }
                    }
                }
                if ((changeReport.Kind & ChangeKind.ColumnChanged) == ChangeKind.ColumnChanged) {
                    foreach (var cdp in changeReport.ChangedColumnDataProperty) {
                        if (cdp != ColumnDataProperty.IsColumnSelected) {
                            return true;
                        }
                    }
                }
                if (((changeReport.Kind & ChangeKind.ControlDataChanged) == ChangeKind.ControlDataChanged) || ((changeReport.Kind & ChangeKind.DefaultControlDataChanged) == ChangeKind.DefaultControlDataChanged)) {
                    return true;
                }
                return false;
            }

            if (true /* changeReport.Kind != ChangeKind.Nothing: other version, no such member here */) {
                OnUpdateTransaction();
                UpdateUsedInformation(changeReport);

                // Selection flags are reset after a size change or after any change to
                // control-data, row, column or needle selection.
                if (changeReport.Kind.HasFlag(ChangeKind.SizeChanged)
                    || changeReport.Kind.HasFlag(ChangeKind.ControlDataSelectionChanged)
                    || (changeReport.Kind.HasFlag(ChangeKind.ColumnChanged) && changeReport.ChangedColumnDataProperty.Contains(ColumnDataProperty.IsColumnSelected))
                    || (changeReport.Kind.HasFlag(ChangeKind.RowChanged) && changeReport.ChangedRowDataProperty.Contains(RowDataProperty.IsRowSelected))
                    || (changeReport.Kind.HasFlag(ChangeKind.NeedleDataChanged) && changeReport.ChangedNeedleData.Contains(NeedleDataKind.Selection))
                    ) {
                    ResetIsSelectedFlag();
                }

                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled) {
                    // The event receives the report as it was collected. Because a new report is
                    // assigned afterwards, handlers that keep this object do not see later
                    // changes.
                    changedEvent.FireEvent(this, new EventArgs<StateDataChangedMessage>(changeReport));
                }
                if (IsReallyModified()) {
                    // Modified erst nach dem evt. Loeschen von SelectedFlag (im if) setzen!
                    SetModified();
                }
                changeReport = new StateDataChangedMessage(this);
            }
        }

        /// <summary>
        /// Drops the pending report without raising the change event, resetting selection flags or
        /// setting the modified flag.
        /// </summary>
        public void ResetChanges() {
            changeReport = new StateDataChangedMessage(this);
        }

        /// <summary>
        /// Returns the current report object. It is replaced by `UpdateTransactionClient` and
        /// `ResetChanges`, so a reference taken earlier stops receiving new changes.
        /// </summary>
        public StateDataChangedMessage ChangeReport {
            get {
                return this.changeReport;
            }
        }
        #endregion
    }
}
