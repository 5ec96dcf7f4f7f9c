/*
 * Sets up the yarn feeding table control, and once its data context is a table view model, hands
 * that model its data grid.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnFeeding
{
    /// <summary>
    /// Interaction logic for TableYarnFeedingControl.xaml
    /// </summary>
    public partial class TableYarnFeedingControl : TableControlBase
    {
        public TableYarnFeedingControl()
        {
            this.InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            // Any other data context, including null, is left alone and gets no grid.
            if (this.DataContext is TableBaseControlViewModel vm)
            {
                vm.SetInitialDataGrid(this.DataGridControl);
            }
        }
    }
}
