/*
 * Code-behind for the multi-system yarn carrier table control. When the data context is set up and
 * is a TableBaseControlViewModel, it hands its data grid to that view model; any other data
 * context is ignored.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ProcessIssue.Enums;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Notifications;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;

namespace Phx.Components.UI.VmControls.Common.Tables.MultiSystemYarnCarrier
{
    /// <summary>
    /// Interaction logic for TableMultiSystemYarnCarrierControl.xaml
    /// </summary>
    public partial class TableMultiSystemYarnCarrierControl : TableControlBase
    {
        public TableMultiSystemYarnCarrierControl()
        {
            // Loads the XAML, which defines the DataGridControl used below.
            InitializeComponent();
        }

        /// <summary>
        /// Called by the base control when the data context is set up.
        /// </summary>
        protected override void InitialDataContext()
        {
            if (DataContext is TableBaseControlViewModel viewModel)
            {
                viewModel.SetInitialDataGrid(DataGridControl);
            }
        }
    }
}
