/*
 * Code-behind for the Jacquard table view; it loads its XAML and passes its DataGridControl to the
 * view model.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Jacquard;

/// <summary>
/// Interaction logic for TableJacquardControl.xaml
/// </summary>
public partial class TableJacquardControl : TableControlBase
{
    public TableJacquardControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Does nothing unless DataContext is a TableBaseControlViewModel.
    /// </summary>
    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(DataGridControl);
        }
    }
}
