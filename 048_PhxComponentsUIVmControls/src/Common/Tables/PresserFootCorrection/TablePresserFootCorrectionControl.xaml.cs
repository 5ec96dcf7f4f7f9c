/*
 * Code-behind for the presser foot correction table view, which gives its DataGridControl to a
 * table view model when one is the data context.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection
{
    /// <summary>
    /// Interaction logic for TablePresserFootCorrectionControl.xaml
    /// </summary>
    public partial class TablePresserFootCorrectionControl
    {
        public TablePresserFootCorrectionControl()
        {
            InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            // Any other data context type is ignored and no grid is handed over.
            if (DataContext is TableBaseControlViewModel viewModel)
                viewModel.SetInitialDataGrid(DataGridControl);

        }
    }
}
