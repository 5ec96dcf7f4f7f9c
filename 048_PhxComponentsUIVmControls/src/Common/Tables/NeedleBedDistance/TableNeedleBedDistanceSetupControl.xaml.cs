/*
 * Code-behind for the setup grid control; once a TableBaseControlViewModel is the DataContext, it
 * passes its DataGridControl to that view model.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.NeedleBedDistance
{
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Shapes;
    using Rectangle = System.Windows.Shapes.Rectangle;

    public partial class TableNeedleBedDistanceSetupControl : TableControlBase
    {
        public TableNeedleBedDistanceSetupControl()
        {
            this.InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            // Any other DataContext type is ignored, and the view model then has no initial grid.
            if (this.DataContext is TableBaseControlViewModel viewModel)
            {
                viewModel.SetInitialDataGrid(this.DataGridControl);
            }
        }
    }
}
