using System.Collections.Generic;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters
{
    /// <summary>
    /// Base for filters that hide rows and needle columns of a state; the filtered view is what the
    /// user sees, and positions are mapped between it and the full state.
    /// </summary>
    internal abstract class StateFilter<TStateData> : IStateFilter
        where TStateData : IStateDataBase
    {

        public int NrOfRows
        {
            get
            {
                // A null row mask means no row filter, so every row of the state is counted.
                if (completeRowFilterInfo != null)
                {
                    var res = 0;
                    // Counts every true entry in the mask, including any past the state's row
                    // count.
                    foreach (var b in completeRowFilterInfo)
                    {
                        if (b)
                        {
                            res++;
                        }
                    }
                    return res;
                }
                return SourceState.NrOfRows;
            }
        }
        public int NrOfColumns
        {
            get
            {
                // Columns are never reduced here; this always reports the full needle count even
                // when a column mask is set.
                return SourceState.NrOfNeedles;
            }
        }
        internal TStateData SourceState { get; set; }

        /// <summary>
        /// Masks are indexed by state row or column; true means the entry is visible. Null means
        /// unfiltered.
        /// </summary>
        protected bool[] completeRowFilterInfo;
        protected bool[] completeColumnFilterInfo;
        /// <summary>
        /// Subclasses fill this; this base class never reads it.
        /// </summary>
        protected (ushort, ushort)[,] transformFilterInfo;
        public bool[] CompleteRowFilterInfo
        {
            get => completeRowFilterInfo;
        }
        public bool[] CompleteColumnFilterInfo
        {
            get => completeColumnFilterInfo;
        }
        public (ushort targetRow, ushort targetColumn)[,] TransformFilterInfo
        {
            get => transformFilterInfo;
        }

        public abstract bool Update(StateDataChangedMessage msg);

        public (IReadOnlyList<IRowData> rows, IReadOnlyList<IColumnData> columns) GetFilteredRowsAndColumns()
        {
            var rows = GetFilteredRows();
            var columns = GetFilteredColumns();
            return (rows, columns);
        }
        public IReadOnlyList<IRowData> GetFilteredRows()
        {
            var rows = new List<IRowData>();
            if (CompleteRowFilterInfo != null)
            {
                var completeRowDataArray = CompleteRowFilterInfo;

                // A mask shorter than the state is ignored and gives an empty list rather than an
                // index error.
                if (completeRowDataArray.Length >= SourceState.NrOfRows)
                {
                    for (var i = 0; i < SourceState.NrOfRows; i++)
                    {
                        if (completeRowDataArray[i])
                        {
                            rows.Add(SourceState.GetRowByIndex(i));
                        }
                    }
                }
            }
            else
            {
                rows.AddRange(SourceState.Rows);
            }
            return rows;
        }
        public IReadOnlyList<IColumnData> GetFilteredColumns()
        {
            var columns = new List<IColumnData>();
            if (CompleteColumnFilterInfo != null)
            {
                var completeColumnDataArray = CompleteColumnFilterInfo;

                // Same guard as for rows: a column mask shorter than the needle count gives no
                // columns.
                if (completeColumnDataArray.Length >= SourceState.NrOfNeedles)
                {
                    for (var i = 0; i < SourceState.NrOfNeedles; i++)
                    {
                        if (completeColumnDataArray[i])
                        {
                            columns.Add(SourceState.GetColumnByIndex(i));
                        }
                    }
                }
            }
            else
            {
                columns.AddRange(SourceState.Columns);
            }
            return columns;

        }

        public IStateDataBase StateData { get => SourceState; }

        /// <summary>
        /// Hidden rows must not keep a selection the user cannot see, so both the full-row flag and
        /// any partial selection are cleared.
        /// </summary>
        protected void ResetSelectionInOutfilteredRows()
        {
            if (CompleteRowFilterInfo != null)
            {
                var completeRows = CompleteRowFilterInfo;
                // Assumes the mask is at least as long as the state's row count; a shorter mask
                // throws.
                for (var i = 0; i < SourceState.NrOfRows; i++)
                {
                    if (completeRows[i] == false)
                    {
                        var currentRow = SourceState.GetRowByIndex(i);
                        currentRow.IsRowSelected = false;
                        // Writes only when a value is set, so untouched rows stay at their
                        // default.
                        if (false /* !currentRow.IsDefault(NeedleDataKind.PartialSelected): other version, no such kind here */)
                        {
                            // other version: currentRow.Set(NeedleDataKind.PartialSelected, null); (no such kind here, so nothing to clear)
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the Position in the current view to a Position in the matrix of the SateData
        /// </summary>
        public(int columnIndexOfState, int rowIndexOfState) GetStatePositionFromVirtualPosition(int virtualColumnIndex, int virtualRowIndex)
        {
            var columnIndexOfState = GetColumnIndexOfState(virtualColumnIndex);
            var rowIndexOfState = GetRowIndexOfState(virtualRowIndex);
            return (columnIndexOfState, rowIndexOfState);
        }
        /// <summary>
        /// Converts the virtualRowIndex to the rowIndexOfState depending on Currentfilter
        /// </summary>
        /// <param name="virtualRowIndex">Current position of Row in the view (eg. Column [4] wiht filter is at [3])</param>
        /// <returns>Position of the Column in the matrix of the StateData (eg. Column[4] without filter is also at [4], with filer at [3])</returns>
        public virtual int GetRowIndexOfState(int virtualRowIndex)
        {
            // Without a filter, view and state indices are the same.
            if (completeRowFilterInfo == null)
            {
                return virtualRowIndex;
            }
            var virtualIndex = 0;
            // Walks the visible rows, counting view positions. Example: with mask [T,F,T,T], view
            // index 1 maps to state index 2.
            for (var actualIndex = 0; actualIndex < SourceState.Rows.Count; actualIndex++)
            {
                if (completeRowFilterInfo[actualIndex])
                {
                    if (virtualRowIndex == virtualIndex)
                    {
                        return actualIndex;
                    }
                    virtualIndex++;
                }
            }
            // -1 when the view index is negative or beyond the visible rows.
            return -1;
        }
        /// <summary>
        /// Converts the virtualColumnIndex to the ColumnIndexOfState depending on Currentfilter
        /// </summary>
        /// <param name="virtualColumnIndex">Current position of Column in the view (eg. Column [3] wiht filter is at [2])</param>
        /// <returns>Position of the Column in the matrix of the StateData (eg. Column[3] without filter is also at [3], with filer at [2])</returns>
        public virtual int GetColumnIndexOfState(int virtualColumnIndex)
        {
            if (completeColumnFilterInfo == null)
            {
                return virtualColumnIndex;
            }
            var virtualIndex = 0;
            // Loops over the state's columns, so the column mask must cover them all. Example:
            // with mask [F,T,T], view 0 maps to state 1.
            for (var actualIndex = 0; actualIndex < SourceState.Columns.Count; actualIndex++)
            {
                if (completeColumnFilterInfo[actualIndex])
                {
                    if (virtualColumnIndex == virtualIndex)
                    {
                        return actualIndex;
                    }
                    virtualIndex++;
                }
            }
            // -1 when the view index has no visible column.
            return -1;
        }
        /// <summary>
        /// Converts the Position in the matrix of the StateData to the Position depending on currentFilter
        /// </summary>
        /// <param name="columnIndexOfState">Position of the Column in the matrix of the StateData (eg. Column[4] without filter is also at [4], with filer at [3])</param>
        /// <returns>Current position of Row in the view (eg. Column [4] wiht filter is at [3])</returns>
        public (int virtualColumnIndex, int virtualRowIndex) GetVirtualPositionFromStatePosition(int columnIndexOfState
            , int rowIndexOfState)
        {
            var virtualColumnIndex = GetVirtualColumnIndex(columnIndexOfState);
            var virtualRowIndex = GetVirtualRowIndex(rowIndexOfState);
            return (virtualColumnIndex, virtualRowIndex);
        }

        /// <summary>
        /// Converts the rowIndexOfState to the virtualRowIndex depending on the currentFilter
        /// </summary>
        /// <returns>Position of the Columns in the matrix of the StateData (eg. Column[4] without filter is also at [4], with filer at [3])</returns>
        public virtual int GetVirtualRowIndex(int rowIndexOfState)
        {
            if (completeRowFilterInfo == null)
            {
                return rowIndexOfState;
            }
            // Out-of-range indices give -1 instead of throwing.
            if ((rowIndexOfState < 0) || (rowIndexOfState >= completeRowFilterInfo.Length))
            {
                return -1;
            }
            // A hidden row has no view position.
            if (!completeRowFilterInfo[rowIndexOfState])
            {
                return -1;
            }
            var virtualIndex = 0;
            // Counts visible rows before the target. Example: with mask [T,F,T,T], state row 3 is
            // view row 2.
            for (var actualIndex = 0; actualIndex < SourceState.Rows.Count; actualIndex++)
            {
                if (actualIndex == rowIndexOfState)
                {
                    return virtualIndex;
                }
                if (completeRowFilterInfo[actualIndex])
                {
                    virtualIndex++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds the view position of a cell by row and column uid; null if either uid is missing
        /// or filtered out.
        /// </summary>
        public Position<int>? GetVirtualPositionFromUid(Position<uint> uidPosition)
        {
            if (completeRowFilterInfo == null)
            {
                // Unfiltered, the state indices are used directly as view indices.
                var rowData = StateData.GetRowByUid(uidPosition.Y);
                if (rowData != null)
                {
                    var colData = StateData.GetColumnByUid(uidPosition.X);
                    if (colData != null)
                    {
                        return new Position<int>(colData.ColumnIndex, rowData.RowIndex);
                    }
                }
                return null;
            }
            // Filtered, the position is the cell's index in the filtered lists. Columns are only
            // searched once the row uid matches.
            var rows = GetFilteredRows();
            for (var i = 0; i < rows.Count; i++)
            {
                if (rows[i].RowId == uidPosition.Y)
                {
                    var allColumns = GetFilteredColumns();
                    for (var j = 0; j < allColumns.Count; j++)
                    {
                        if (allColumns[j].ColumnId == uidPosition.X)
                        {
                            return new Position<int>(j, i);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the columnIndexOfState to the virtualColumnIndex depending on the currentFilter
        /// </summary>
        /// <returns>Position of the Columns in the matrix of the StateData (eg. Column[3] without filter is also at [3], with filer at [2])</returns>
        public virtual int GetVirtualColumnIndex(int columnIndexOfState)
        {
            if (completeColumnFilterInfo == null)
            {
                return columnIndexOfState;
            }
            // Same rules as for rows: out of range or hidden gives -1.
            if ((columnIndexOfState < 0) || (columnIndexOfState >= completeColumnFilterInfo.Length))
            {
                return -1;
            }
            if (!completeColumnFilterInfo[columnIndexOfState])
            {
                return -1;
            }
            var virtualIndex = 0;
            // Example: with mask [F,T,T], state column 2 is view column 1.
            for (var actualIndex = 0; actualIndex < SourceState.Columns.Count; actualIndex++)
            {
                if (actualIndex == columnIndexOfState)
                {
                    return virtualIndex;
                }
                if (completeColumnFilterInfo[actualIndex])
                {
                    virtualIndex++;
                }
            }
            return -1;
        }

        public abstract StateFilterKind CurrentFilter { get; }
    }
}
