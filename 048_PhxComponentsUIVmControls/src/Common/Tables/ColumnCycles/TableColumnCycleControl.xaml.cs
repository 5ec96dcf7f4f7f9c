using System.Linq;

using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.ColumnCycles;

/// <summary>
/// Interaction logic for TableColumnCycleControl.xaml
/// </summary>
public partial class TableColumnCycleControl
{
    #region Constructor

    public TableColumnCycleControl()
    {
        InitializeComponent();
    }
    #endregion

    #region Protected overrides
    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(DataGridControl);
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Event handler triggered when the table control is loaded.
    /// Explicitly sets the width of all columns and then keeps
    /// column widths synchronized on every width change.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The routed event arguments.</param>
    private void OnIsLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // The explicit check skips the work when the control has already left the tree by the time
        // the handler runs.
        if (IsLoaded)
        {
            // Explicitly set widths for ALL columns to ensure correct width assignment
            DataGridControl.Columns.ForEach(itm =>
            {
                // Apply correct width explicitly
                OnColumnWidthChanged(null,
                    new DataGridBase.DataGridColumnWidthChangedEventArgs(itm));
            });
            // Handle column width changes proactively to maintain synchronized widths
            DataGridControl.ColumnWidthChanged += OnColumnWidthChanged;
        }
    }

    /// <summary>
    /// Synchronizes the width of a column in the target DataGrid by matching the display index
    /// and assigning the actual width from the source column.
    /// </summary>
    /// <param name="e">The event data containing the column that changed its width.</param>
    /// <param name="tableDataGridBase">The target DataGrid to sync the column width in.</param>
    private void SyncColumn(DataGridBase.DataGridColumnWidthChangedEventArgs e, System.Windows.Controls.DataGrid tableDataGridBase)
    {
        // Matches by DisplayIndex, not by reference; if no column has that index, nothing changes.
        var dataGridColumn = tableDataGridBase.Columns.FirstOrDefault(col => col.DisplayIndex == e.DataGridColumn.DisplayIndex);
        if (dataGridColumn != null)
        {
            // A rendered width of 120 becomes a fixed width of 120, so star or auto sizing no
            // longer changes the column.
            dataGridColumn.Width = e.DataGridColumn.ActualWidth;
        }
    }

    /// <summary>
    /// Event handler triggered when a column's width changes.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Event arguments containing the column whose width changed.</param>
    private void OnColumnWidthChanged(object sender, DataGridBase.DataGridColumnWidthChangedEventArgs e)
    {
        // Calls made before loading or after unloading have no effect.
        if (IsLoaded)
        {
            SyncColumn(e, DataGridControl);
        }
    }
    #endregion
}
