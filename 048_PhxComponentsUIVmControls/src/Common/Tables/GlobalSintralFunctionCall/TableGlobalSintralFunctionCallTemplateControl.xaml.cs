/*
 * Code-behind for a template table control that gives its DataGridControl to a
 * TableBaseControlViewModel DataContext.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall
{


    /// <summary>
    /// Interaction logic for TableGlobalSintralFunctionCallUserTemplateEditorControl.xaml
    /// </summary>
    public partial class TableGlobalSintralFunctionCallTemplateControl : TableControlBase
    {
        /// <summary>
        /// Initializes a new instance of the TableGlobalSintralFunctionCallTemplateControl.
        /// </summary>
        public TableGlobalSintralFunctionCallTemplateControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts to the base view model type, so any TableBaseControlViewModel subclass receives
        /// the grid; other contexts are ignored.
        /// </summary>
        protected override void InitialDataContext()
        {
            TableBaseControlViewModel viewmodel = DataContext as TableBaseControlViewModel;
            viewmodel?.SetInitialDataGrid(DataGridControl);
        }
    }

}
