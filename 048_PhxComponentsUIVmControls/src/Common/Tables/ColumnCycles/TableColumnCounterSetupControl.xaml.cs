using System.Windows.Controls;

using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.ColumnCycles;

/// <summary>
/// Interaction logic for TableColumnCounterSetupControl.xaml
/// </summary>
public partial class TableColumnCounterSetupControl
{
    #region Constructor

    public TableColumnCounterSetupControl()
    {
        InitializeComponent();

        // Every cell selection is undone in the handler below, so this grid never keeps a
        // selection.
        DataGridControl.SelectedCellsChanged += OnDataGridSelectionChanged;
    }
    #endregion

    #region Protected overrides
    protected override void InitialDataContext()
    {
        // Without a TableBaseControlViewModel as DataContext the grid is never handed over, and
        // nothing else happens.
        if (DataContext is TableBaseControlViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(DataGridControl);
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Handles the <see cref="DataGrid.SelectedCellsChanged"/> event for the <see cref="TableDataGridBase"/> control.
    /// Clears the selection by detaching event handlers, setting the selected item to null,
    /// and clearing all selected cells.
    /// This method ensures the DataGrid always returns to its initial, unselected state.
    /// </summary>
    /// <param name="sender">
    /// The source of the event. Expected to be a <see cref="TableDataGridBase"/> control.
    /// If <paramref name="sender"/> is not of this type, no action is taken.
    /// </param>
    /// <param name="e">
    /// Contains state information and event data associated with the <see cref="DataGrid.SelectedCellsChanged"/> event.
    /// </param>
    private void OnDataGridSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        if (sender is TableDataGridBase dataGrid)
        {
            // Detach handler to avoid recursion
            dataGrid.SelectedCellsChanged -= OnDataGridSelectionChanged;

            // ✅ Reset DataGrid to initial state
            dataGrid.SelectedItem = null;
            // Clearing SelectedItem alone can leave cells selected when the grid is in cell
            // selection mode, so the cells are cleared as well.
            dataGrid.SelectedCells.Clear();

            // Reattaching only after both resets means the changes this handler makes are not
            // handled again, and later user selections still are.
            dataGrid.SelectedCellsChanged += OnDataGridSelectionChanged;
        }
    }
    #endregion
}
