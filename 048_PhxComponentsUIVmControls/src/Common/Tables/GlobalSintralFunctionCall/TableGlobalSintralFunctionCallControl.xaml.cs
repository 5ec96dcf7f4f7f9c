/*
 * Code-behind for the global function call table view. It builds the XAML-defined content and
 * passes its DataGridControl to a TableBaseControlViewModel data context.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall
{
    /// <summary>
    /// Interaction logic for TableGlobalSintralFunctionCallControl.xaml
    /// </summary>
    public partial class TableGlobalSintralFunctionCallControl
    {
        #region Constructor/Destructor

        /// <summary>
        /// Constructor of <see cref="TableGlobalSintralFunctionCallControl"/>.
        /// </summary>
        public TableGlobalSintralFunctionCallControl()
        {
            // Must run first so that DataGridControl exists before InitialDataContext reads it.
            this.InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            // Any other data context, including null, is ignored and no grid is handed over.
            if (this.DataContext is TableBaseControlViewModel tableControlViewModel)
            {
                tableControlViewModel.SetInitialDataGrid(this.DataGridControl);
            }
        }
        #endregion
    }
}
