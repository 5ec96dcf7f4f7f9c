/*
 * Code-behind for the take-down auxiliary template table; InitialDataContext passes the view's
 * DataGridControl to the table view model.
 */
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.TakeDownAuxiliary
{
    /// <summary>
    /// Interaction logic for TableTakeDownAuxiliaryUserTemplateEditorControl.xaml
    /// </summary>
    public partial class TableTakeDownAuxiliaryTemplateControl
    {
        #region Constructors

        public TableTakeDownAuxiliaryTemplateControl() { InitializeComponent(); }

        #endregion

        #region Overrides of TableControlBase

        protected override void InitialDataContext()
        {
            var viewModel = DataContext as TableBaseControlViewModel;

            // When DataContext is null or another type, the as-cast gives null and the grid is not
            // handed over.
            viewModel?.SetInitialDataGrid(DataGridControl);
        }

        #endregion
    }
}
