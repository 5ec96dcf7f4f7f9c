/*
 * Code-behind for the sintral print table view: when InitialDataContext runs, a
 * TableBaseControlViewModel data context receives DataGridControl, and other context types are
 * ignored.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.SintralPrint;

public partial class TableSintralPrintControl
{
    public TableSintralPrintControl()
    {
        InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel viewModel)
            viewModel.SetInitialDataGrid(DataGridControl);
    }
}
