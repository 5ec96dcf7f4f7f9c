/*
 * Code-behind for the function-call table control: the constructor builds the XAML-defined
 * elements, and the initial data-context hook passes the data grid to a table view model when one
 * is set.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall
{
    /// <summary>
    /// Interaction logic for TableRowSintralFunctionCallControl.xaml
    /// </summary>
    public partial class TableRowSintralFunctionCallControl
    {
        #region Properties

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRowSintralFunctionCallControl"/> class.
        /// </summary>
        public TableRowSintralFunctionCallControl()
        {
            // Creates DataGridControl, which InitialDataContext hands on later.
            this.InitializeComponent();
        }

        #endregion

        #region Overrides of TableControlBase

        protected override void InitialDataContext()
        {
            // A null or non-table DataContext is skipped, so the grid stays unregistered.
            if (DataContext is TableBaseControlViewModel viewModel)
            {
                viewModel.SetInitialDataGrid(DataGridControl);
            }
        }

        #endregion
    }
}
