/*
 * Code-behind that forwards the data grid's selection, mouse, key and button events to a
 * TableFormBorderColorControlViewModel. Each handler acts only when DataContext is that view model
 * type; otherwise it does nothing. The same DataGridControl instance is passed to the view model
 * at setup and again on every selection change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.FormBorderColor;

public partial class TableFormBorderColorControl : TableControlBase
{
    public TableFormBorderColorControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Base-class hook that hands the grid to the view model through SetInitialDataGrid.
    /// </summary>
    protected override void InitialDataContext()
    {
        if (DataContext is TableFormBorderColorControlViewModel vm)
        {
            vm.SetInitialDataGrid(DataGridControl);
        }
    }


    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (DataContext is TableFormBorderColorControlViewModel vm)
        {
            // Both selection events run the same pair of calls: the direct method first, then the
            // command, each with the grid.
            vm.SelectionChanged(DataGridControl);
            vm.SelectionChangedCommand.Execute(DataGridControl);
        }
    }

    private void DataGridControl_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        if (DataContext is TableFormBorderColorControlViewModel vm)
        {
            vm.SelectionChanged(DataGridControl);
            vm.SelectionChangedCommand.Execute(DataGridControl);
        }
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // The button triggers a raster form update through the nested updater view model.
        if (DataContext is TableFormBorderColorControlViewModel vm)
            vm.RasterFormUpdaterViewModel.UpdateRasterForm();
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is TableFormBorderColorControlViewModel vm)
        {
            vm.DrawInTable();
        }
    }

    /// <summary>
    /// Preview key events tunnel, so the view model sees each key before the grid handles it.
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (DataContext is TableFormBorderColorControlViewModel vm)
        {
            vm.HandlePreviewKeyDown(e);
        }
    }

    private void OnPreviewKeyUp(object sender, KeyEventArgs e)
    {
        if (DataContext is TableFormBorderColorControlViewModel vm)
        {
            vm.HandlePreviewKeyUp(e);
        }
    }
}
