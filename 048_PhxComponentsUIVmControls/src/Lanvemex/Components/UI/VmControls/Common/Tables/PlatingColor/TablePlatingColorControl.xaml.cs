/*
 * Code-behind for the plating-color table. It passes the data grid to its view model and forwards
 * mouse-up and preview key events to the view model when it is a
 * TablePlatingColorControlViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor;

/// <summary>
/// Interaction logic for TablePlatingColorControl.xaml
/// </summary>
public partial class TablePlatingColorControl
{
    public TablePlatingColorControl()
    {
        InitializeComponent();
        // This handler runs only once. On the first selection change it unsubscribes itself and
        // clears the selection, so only the grid's first selection is discarded and later ones are
        // kept.
        DataGridControl.SelectedCellsChanged += OnDataGridSelectionChanged;
    }

    private void OnDataGridSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        if (sender is TableDataGridBase dataGrid)
        {
            dataGrid.SelectedCellsChanged -= OnDataGridSelectionChanged;
            dataGrid.SelectedItem = null;
            dataGrid.SelectedCells.Clear();
        }
    }

    /// <summary>
    /// Hands the inner grid to any TableBaseControlViewModel; a DataContext of another type is
    /// ignored.
    /// </summary>
    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(DataGridControl);
        }
    }

    /// <summary>
    /// DrawInTable receives no event data, so it works only from state the view model already
    /// holds.
    /// </summary>
    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is TablePlatingColorControlViewModel viewModel)
        {
            viewModel.DrawInTable();
        }
    }
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (DataContext is TablePlatingColorControlViewModel viewModel)
        {
            viewModel.HandlePreviewKeyDown(e);
        }
    }
}
