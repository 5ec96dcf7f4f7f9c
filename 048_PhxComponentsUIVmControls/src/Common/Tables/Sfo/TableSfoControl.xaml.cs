/*
 * Code-behind for the SFO table control; it gives a matching view model its DataGrid once the
 * DataContext is known.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Sfo;

/// <summary>
/// Interaction logic for TableSfoControl.xaml
/// </summary>
public partial class TableSfoControl : TableControlBase
{
    public TableSfoControl()
        : base()
    {
        this.InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        // Any other DataContext type is ignored and the grid is not handed over.
        if (this.DataContext is TableBaseControlViewModel vm)
        {
            vm.SetInitialDataGrid(this.DataGridControl);
        }
    }
}
