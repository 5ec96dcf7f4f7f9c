/*
 * XAML code-behind for a table control that builds its markup and gives a table view model its
 * data grid.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.KnittingRange
{
    public partial class TableKnittingRangeControl : TableControlBase
    {
        public TableKnittingRangeControl()
        {
            this.InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            // A null data context or one of any other type leaves the grid unregistered.
            if (this.DataContext is TableBaseControlViewModel vm)
            {
                vm.SetInitialDataGrid(this.DataGridControl);
            }
        }
    }
}
