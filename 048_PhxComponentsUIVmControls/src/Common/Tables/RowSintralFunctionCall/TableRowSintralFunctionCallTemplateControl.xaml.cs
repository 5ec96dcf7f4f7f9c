/*
 * Code-behind for the function-call template table view: when its DataContext is a
 * TableBaseControlViewModel, it passes the view's DataGridControl to that view model, and any
 * other DataContext type is skipped.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall;

public partial class TableRowSintralFunctionCallTemplateControl
    : TableControlBase
{
    public TableRowSintralFunctionCallTemplateControl()
    {
        InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(DataGridControl);
        }
    }
}
