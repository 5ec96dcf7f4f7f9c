/*
 * Code-behind for the color parameter table that passes input to its view model: releasing the
 * left mouse button triggers DrawInTable, and preview key down and key up go to the matching
 * handlers. Each handler first checks the DataContext type, so input is ignored until a
 * TableColorParameterControlViewModel is set.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Translation;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

/// <summary>
///     Interaction logic for TableColorParameterControl.xaml.
/// </summary>
public partial class TableColorParameterControl
{
    public TableColorParameterControl()
    {
        InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        // This checks for the broader TableBaseControlViewModel, so any table view model can
        // receive the DataGridControl from this view.
        if (DataContext is TableBaseControlViewModel tableViewModel)
        {
            tableViewModel.SetInitialDataGrid(DataGridControl);
        }
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is TableColorParameterControlViewModel tempViewModel)
        {
            tempViewModel.DrawInTable();
        }
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (DataContext is TableColorParameterControlViewModel viewModel)
        {
            viewModel.HandlePreviewKeyDown(e);
        }
    }

    private void OnPreviewKeyUp(object sender, KeyEventArgs e)
    {
        if (DataContext is TableColorParameterControlViewModel viewModel)
        {
            viewModel.HandlePreviewKeyUp(e);
        }
    }
}
