/*
 * Code-behind for the row-range-mark table view: when its DataContext is a
 * TableBaseControlViewModel, it hands that view model the view's DataGridControl, and any other
 * DataContext is ignored.
 */
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.RowRangeMark;

public partial class TableRowRangeMarkControl
    : TableControlBase
{
    public TableRowRangeMarkControl()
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
