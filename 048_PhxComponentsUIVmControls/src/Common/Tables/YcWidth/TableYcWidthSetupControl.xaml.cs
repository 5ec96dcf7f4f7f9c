/*
 * Code-behind for the yarn carrier width table control; once its data context is set, it gives
 * DataGridControl to a TableBaseControlViewModel as that model's initial grid.
 */
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.YcWidth
{
    /// <summary>
    /// Interaction logic for TableYcWidthSetupControl.xaml
    /// </summary>
    public partial class TableYcWidthSetupControl : TableControlBase
    {
        public TableYcWidthSetupControl()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        protected override void InitialDataContext()
        {
            // Any other data context type is ignored.
            if (DataContext is TableBaseControlViewModel viewModel)
            {
                viewModel.SetInitialDataGrid(DataGridControl);
            }
        }
    }
}
