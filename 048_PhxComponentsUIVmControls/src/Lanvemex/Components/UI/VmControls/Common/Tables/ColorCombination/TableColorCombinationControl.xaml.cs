/*
 * Code-behind for the color combination table control. InitialDataContext hands the view's data
 * grid to the table view model.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorCombination
{
    public partial class TableColorCombinationControl
    {
        #region Constructor

        public TableColorCombinationControl()
        {
            InitializeComponent();
        }

        #endregion 
        #region Base Class Overrides

        protected override void InitialDataContext()
        {
            // Any other data context type is ignored and the grid is not registered.
            if (DataContext is TableBaseControlViewModel baseViewModel)
            {
                baseViewModel.SetInitialDataGrid(DataGridControl);
            }
        }

        #endregion
    }
}
