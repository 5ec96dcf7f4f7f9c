using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

/// <summary>
/// Interface for the state filter.
/// </summary>
public interface IStateFilter
{
    /// <summary>
    /// Updates the specified msg.
    /// </summary>
    /// <param name="msg">The MSG.</param>
    bool Update(StateDataChangedMessage msg = null);

    /// <summary>
    /// Gets the current filter kind.
    /// </summary>
    /// <value>
    /// The current filter kind.
    /// </value>
    StateFilterKind CurrentFilter { [DebuggerHidden] get; }

    /// <summary>
    /// Gets the filter information of the complete rows. Null if the row filter isn't used.
    /// </summary>
    [CanBeNull]
    bool[] CompleteRowFilterInfo { [DebuggerHidden] get; }

    /// <summary>
    /// Gets the filter information of the complete columns. Null if the column filter isn't used.
    /// </summary>
    [CanBeNull]
    bool[] CompleteColumnFilterInfo { [DebuggerHidden] get; }

    /// <summary>
    /// Gets the filter information of the complete rows and columns. Null if the row/column filter isn't used.
    /// </summary>
    (ushort targetRow, ushort targetColumn)[,] TransformFilterInfo { [DebuggerHidden] get; }


    /// <summary>
    /// Gets the number of rows, with the current filter.
    /// </summary>
    int NrOfRows { [DebuggerHidden] get; }

    /// <summary>
    /// Gets the number of columns, with the current filter.
    /// </summary>
    int NrOfColumns { [DebuggerHidden] get; }


    /// <summary>
    /// Gets the state position  from the virtual position (filter position).
    /// </summary>
    /// <param name="virtualColumnIndex">Index of the virtual column.</param>
    /// <param name="virtualRowIndex">Index of the virtual row.</param>
    (int columnIndexOfState, int rowIndexOfState) GetStatePositionFromVirtualPosition(int virtualColumnIndex, int virtualRowIndex);

    /// <summary>
    /// Gets the index of the row of state.
    /// </summary>
    /// <param name="virtualRowIndex">Index of the virtual row.</param>
    int GetRowIndexOfState(int virtualRowIndex);

    /// <summary>
    /// Gets the index of the column of state.
    /// </summary>
    /// <param name="virtualColumnIndex">Index of the virtual column.</param>
    int GetColumnIndexOfState(int virtualColumnIndex);

    /// <summary>
    /// Gets the virtual position from the state position  (filter position).
    /// </summary>
    /// <param name="columnIndexOfState">Index of the column of state.</param>
    /// <param name="rowIndexOfState">Index of the row of state.</param>
    (int virtualColumnIndex, int virtualRowIndex) GetVirtualPositionFromStatePosition(int columnIndexOfState, int rowIndexOfState);

    /// <summary>
    /// Gets the index of the virtual row.
    /// </summary>
    /// <param name="rowIndexOfState">Index of the row of state.</param>
    int GetVirtualRowIndex(int rowIndexOfState);

    /// <summary>
    /// Gets the virtual position from Uid  (filter position).
    /// </summary>
    /// <param name="uidPosition">The uid position.</param>
    Position<int>? GetVirtualPositionFromUid(Position<uint> uidPosition);

    /// <summary>
    /// Gets the index of the virtual column.
    /// </summary>
    /// <param name="columnIndexOfState">Index of the column of state.</param>
    int GetVirtualColumnIndex(int columnIndexOfState);

    /// <summary>
    /// Gets all filtered rows and columns.
    /// </summary>
    (IReadOnlyList<IRowData> rows, IReadOnlyList<IColumnData> columns) GetFilteredRowsAndColumns();

    /// <summary>
    /// Gets all filtered rows. 
    /// </summary>
    [NotNull]
    IReadOnlyList<IRowData> GetFilteredRows();

    /// <summary>
    /// Gets all filtered columns.
    /// </summary>
    [NotNull]
    IReadOnlyList<IColumnData> GetFilteredColumns();
    /// <summary>
    /// The state data object. Use only for index positions.
    /// </summary>
    IStateDataBase StateData { [DebuggerHidden] get; }
}
