using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;


namespace Phx.Components.Data
{
    /// <summary>
    /// Calculation for the bounding rectangle from the <see cref="SelectionKind"/>
    /// in the <see cref="NeedleDataKind.Selection"/>.
    /// </summary>
    internal class SelectionBoundingRect : ISelectionBoundingRect
    {
        /// <summary>
        /// Returns Rectangle.Empty unless the cell at position is selected; only then is the whole
        /// selection of the state measured, not just the rows passed in.
        /// </summary>
        public Rectangle GetBoundingRect(IRowData[] rows, Position<int> position, int maxRacking, bool isRackingMode)
        {
            if (rows.Length < 1)
            {
                return Rectangle.Empty;
            }

            // if F3-Key is pressed it could be an empty row within ScanningMode.
            if (rows.Length <= position.Y || position.Y < 0) {
                return Rectangle.Empty;
            }

            // Get IRow
            IRowData row = rows[position.Y];
            if (row == null)
            {
                return Rectangle.Empty;
            }

            // calculate 'real' X-Position
            var rackedX = position.X - maxRacking;
            var elementAt = row.GetNeedleDataAt<SelectionKind>(NeedleDataKind.Selection, rackedX, isRackingMode);
            if (!elementAt.HasFlag(SelectionKind.Selection))
            {
                return Rectangle.Empty;
            }

            // Rows and columns come from rows[0].State rather than from the array, so the
            // rectangle covers every row of that state.
            return GetBoundingRectOfSelectionInState(rows[0].State, rows[0].State.Rows, rows[0].State.Columns);
        }

        /// <summary>
        /// Gets the bounding rectangle of selection in <paramref name="stateDataBase"/>.
        /// </summary>
        /// <remarks>
        /// If <paramref name="rows"/> or <paramref name="columns"/> contain an filtered set than
        /// the resulting bounding rectangle will include values in this column only. <br/>
        /// If they are not set than they will be taken from the <paramref name="stateDataBase"/>.
        /// </remarks>
        /// <param name="stateDataBase">The state data base.</param>
        /// <param name="rows">The rows or <see langword="null"/>.</param>
        /// <param name="columns">The columns or <see langword="null"/>.</param>
        /// <returns>
        /// A <see cref="Rectangle"/> including the biggest <see cref="SelectionKind"/> in
        /// <see cref="NeedleDataKind.Selection"/> of any given lines.
        /// </returns>
        public Rectangle GetBoundingRectOfSelectionInState(IStateDataBase stateDataBase,
                                                           IReadOnlyList<IRowData> rows,
                                                           IReadOnlyList<IColumnData> columns)
        {
            if (stateDataBase == null) { return Rectangle.Empty; }
            if (!stateDataBase.IsSelected) { return Rectangle.Empty; }

            rows = rows ?? stateDataBase.Rows;
            columns = columns ?? stateDataBase.Columns;

            if (rows.Count < 1) { return Rectangle.Empty; }

            // Start at the extreme values so the first selected hit sets both ends. If nothing is
            // selected they stay extreme, and Rectangle.Empty is returned.
            int startColumn = int.MaxValue;
            int endColumn = int.MinValue;
            int startRow = int.MaxValue;
            int endRow = int.MinValue;

            // A selected needle column spans every row, so rows are fixed at 0..NrOfRows-1 and
            // only the column range is gathered here.
            if (stateDataBase.IsNeedleColumnSelected) {
                startRow = 0;
                endRow = stateDataBase.NrOfRows - 1;

                foreach (var col in columns) {
                    if (col.IsColumnSelected) {
                        startColumn = Math.Min(col.ColumnIndex, startColumn);
                        endColumn = Math.Max(col.ColumnIndex, endColumn);
                    }
                }
            }

            foreach (var row in rows)
            {
                if (row.IsRowSelected)
                {
                    // A fully selected row spans every needle, so the columns are reset to the
                    // full width. Rows processed later can still only widen the row range.
                    startColumn = 0;
                    endColumn = stateDataBase.NrOfNeedles - 1;
                    startRow = Math.Min(row.RowIndex, startRow);
                    endRow = Math.Max(row.RowIndex, endRow);
                }
                else
                {
                    var selection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    if (selection.Occurrences.Contains(SelectionKind.Selection))
                    {
                        startRow = Math.Min(row.RowIndex, startRow);
                        endRow = Math.Max(row.RowIndex, endRow);
                        // Only the first and last Ok cell of each row count, so gaps inside a row
                        // still lie inside the rectangle.
                        startColumn = Math.Min(selection.IndexOf(SelectionKind.Selection), startColumn);
                        endColumn = Math.Max(selection.LastIndexOf(SelectionKind.Selection), endColumn);
                    }
                }
            }

            if (startColumn > endColumn || startRow > endRow) { return Rectangle.Empty; }

            // Width and height are inclusive counts, e.g. columns 3..7 give width 5.
            return new Rectangle(startColumn, startRow, endColumn - startColumn + 1, endRow - startRow + 1);
        }

        /// <inheritdoc cref="GetBoundingRectOfSelectionInState(IStateDataBase, IReadOnlyList{IRowData}, IReadOnlyList{IColumnData})"/>
        /// <param name="stateFilter">The state filter.</param>
        public Rectangle GetBoundingRectOfSelectionInState(IStateFilter stateFilter)
        {
            if (stateFilter == null) { return Rectangle.Empty; }
            IStateDataBase StateData = stateFilter.StateData;
            if (StateData == null) { return Rectangle.Empty; }
            if (!StateData.IsSelected) { return Rectangle.Empty; }
            if (StateData.Rows.Count < 1) { return Rectangle.Empty; }

            var filteredRows = stateFilter.GetFilteredRows();
            if (filteredRows.Count < 1) { return Rectangle.Empty; }

            var filteredColumns = stateFilter.GetFilteredColumns();
            if (filteredColumns.Count < 1) { return Rectangle.Empty; }

            int startColumn = int.MaxValue;
            int endColumn = int.MinValue;
            int startRow = int.MaxValue;
            int endRow = int.MinValue;

            if (StateData.IsNeedleColumnSelected)
            {
                startRow = 0;
                endRow = filteredRows.Count - 1;

                // Here the column position is the index within the filtered list, not ColumnIndex,
                // so the rectangle is in filtered-view coordinates.
                for (int columnIndex = 0; columnIndex < filteredColumns.Count; columnIndex++)
                {
                    if (filteredColumns[columnIndex].IsColumnSelected)
                    {
                        startColumn = Math.Min(columnIndex, startColumn);
                        endColumn = Math.Max(columnIndex, endColumn);
                    }
                }
            }

            // Rows also use their position in the filtered list instead of RowIndex. Example:
            // filtered rows 10, 14 and 20 selected at the first and last map to rows 0..2.
            for (int rowIndex = 0; rowIndex < filteredRows.Count; rowIndex++) {
                IRowData row = filteredRows[rowIndex];

                if (row.IsRowSelected)
                {
                    startColumn = 0;
                    // The full width is the number of filtered columns.
                    endColumn = filteredColumns.Count - 1;
                    startRow = Math.Min(rowIndex, startRow);
                    endRow = Math.Max(rowIndex, endRow);
                }
                else
                {
                    var selection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    if (selection.Occurrences.Contains(SelectionKind.Selection))
                    {
                        startRow = Math.Min(rowIndex, startRow);
                        endRow = Math.Max(rowIndex, endRow);
                        startColumn = Math.Min(selection.IndexOf(SelectionKind.Selection), startColumn);
                        endColumn = Math.Max(selection.LastIndexOf(SelectionKind.Selection), endColumn);
                    }
                }
            }

            if (startColumn > endColumn || startRow > endRow) { return Rectangle.Empty; }

            return new Rectangle(startColumn, startRow, endColumn - startColumn + 1, endRow - startRow + 1);
        }
    }
}
