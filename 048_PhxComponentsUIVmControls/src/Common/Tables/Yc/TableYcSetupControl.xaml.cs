/*
 * Code-behind for the Yc setup view. When InitialDataContext runs, a TableBaseControlViewModel
 * context receives this view's DataGridControl as its initial grid.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Yc;

public partial class TableYcSetupControl
{
    public TableYcSetupControl() => this.InitializeComponent();

    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel vm)
        {
            vm.SetInitialDataGrid(DataGridControl);
        }
    }
}
