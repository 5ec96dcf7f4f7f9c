/*
 * Code-behind for the stitch length group table control: when its DataContext is a table view
 * model, it hands the view's DataGridControl to that view model as its initial grid.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup
{
    public partial class TableStitchLengthGroupControl
    {
        public TableStitchLengthGroupControl()
        {
            InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            // Any other DataContext type is ignored.
            if (DataContext is TableBaseControlViewModel tableBaseControlViewModel)
                tableBaseControlViewModel.SetInitialDataGrid(DataGridControl);
        }
    }
}
