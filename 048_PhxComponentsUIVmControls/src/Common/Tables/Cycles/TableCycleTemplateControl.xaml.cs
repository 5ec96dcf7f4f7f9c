/*
 * Code-behind for a view with two data grids that undoes the first cell selection each grid makes
 * and keeps their column widths matched by display position. Once the view is loaded, every
 * column's width is replayed across both grids. After that, a live width change in either grid is
 * copied to the column at the same DisplayIndex in both grids.
 */
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Extensions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.Cycles;

public partial class TableCycleTemplateControl
{
    public TableCycleTemplateControl()
    {
        InitializeComponent();
        DataGridControl.SelectedCellsChanged += OnDataGridSelectionChanged;

        DataGridControl2.SelectedCellsChanged += OnDataGridSelectionChanged;
    }

    /// <summary>
    /// Only DataGridControl is handed to the view model as its initial grid; DataGridControl2 is
    /// not registered here.
    /// </summary>
    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(DataGridControl);
        }
    }

    private void OnDataGridSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        if (sender is TableDataGridBase dataGrid)
        {
            // The handler is removed before the selection is cleared, so only the first selection
            // change per grid is undone. Clearing the selection raises the event again, and
            // without the removal that would re-enter this handler.
            dataGrid.SelectedCellsChanged -= OnDataGridSelectionChanged;
            dataGrid.SelectedItem = null;
            dataGrid.SelectedCells.Clear();
        }
    }

    private void OnIsLoaded(object sender, RoutedEventArgs e)
    {
        if (IsLoaded)
        {
            // Current widths are pushed before subscribing to live changes. DataGridControl2 is
            // replayed second, so where both grids have a column at the same display index, its
            // width ends up on both.
            DataGridControl.Columns.ForEach(itm => OnColumnWidthChanged(null, new DataGridBase.DataGridColumnWidthChangedEventArgs(itm)));
            DataGridControl2.Columns.ForEach(itm => OnColumnWidthChanged(null, new DataGridBase.DataGridColumnWidthChangedEventArgs(itm)));
            DataGridControl.ColumnWidthChanged += OnColumnWidthChanged;
            DataGridControl2.ColumnWidthChanged += OnColumnWidthChanged;
        }
    }

    private void SyncColumn(DataGridBase.DataGridColumnWidthChangedEventArgs e, DataGrid tableDataGridBase)
    {
        // A column with no counterpart at that display index is skipped. The source grid matches
        // its own column too and gets its ActualWidth written back as a fixed Width.
        var column = tableDataGridBase.Columns.FirstOrDefault(col => col.DisplayIndex == e.DataGridColumn.DisplayIndex);
        if (column != null)
        {
            column.Width = e.DataGridColumn.ActualWidth;
        }
    }

    private void OnColumnWidthChanged(object sender, DataGridBase.DataGridColumnWidthChangedEventArgs e)
    {
        if (IsLoaded)
        {
            SyncColumn(e, DataGridControl);
            SyncColumn(e, DataGridControl2);
        }
    }
}
