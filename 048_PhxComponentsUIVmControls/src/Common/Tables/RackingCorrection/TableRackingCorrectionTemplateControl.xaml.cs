/*
 * Code-behind for the racking correction template table view, which hands its DataGridControl to a
 * table view model data context.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.RackingCorrection
{
    /// <summary>
    /// Interaction logic for TableRackingCorrectionTemplateControl.xaml
    /// </summary>
    public partial class TableRackingCorrectionTemplateControl
    {
        public TableRackingCorrectionTemplateControl()
        {
            InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            // Data contexts of any other type get no grid.
            if (DataContext is TableBaseControlViewModel viewModel)
                viewModel.SetInitialDataGrid(DataGridControl);

        }
    }
}
