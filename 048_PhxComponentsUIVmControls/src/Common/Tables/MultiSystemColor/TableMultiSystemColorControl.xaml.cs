/*
 * Code-behind for the multi-system color table. It hands its data grid to the table view model,
 * and it forwards left-button releases and preview key presses to the view model when the data
 * context is a TableMultiSystemColorControlViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.MultiSystemColor;

/// <summary>
/// Interaction logic for TableMultiSystemColorControl.xaml
/// </summary>
public partial class TableMultiSystemColorControl
{
    public TableMultiSystemColorControl()
    {
        InitializeComponent();
        DataGridControl.SelectedCellsChanged += OnDataGridSelectionChanged;
    }

    /// <summary>
    /// When the sender is a TableDataGridBase, the handler unsubscribes itself and clears the
    /// selection. Only the grid's first cell-selection change is undone, and later selections stay.
    /// </summary>
    private void OnDataGridSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        if (sender is TableDataGridBase dataGrid)
        {
            dataGrid.SelectedCellsChanged -= OnDataGridSelectionChanged;
            dataGrid.SelectedItem = null;
            dataGrid.SelectedCells.Clear();
        }
    }

    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel baseControlViewModel)
        {
            baseControlViewModel.SetInitialDataGrid(DataGridControl);
        }
    }

    /// <summary>
    /// Releasing the left mouse button lets the view model draw into the table.
    /// </summary>
    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is TableMultiSystemColorControlViewModel model)
        {
            model.DrawInTable();
        }
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (DataContext is TableMultiSystemColorControlViewModel model)
        {
            model.HandlePreviewKeyDown(e);
        }
    }
}
