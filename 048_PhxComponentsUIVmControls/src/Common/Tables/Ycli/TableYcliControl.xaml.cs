/*
 * Code-behind for the YCLI table control, which holds two grids. When the data context is set, a
 * TableBaseControlViewModel gets the second grid as its initial grid, and a
 * YcliSubContainerViewModel gets the first grid as its normal-item table and the second as its
 * special-item table.
 */
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Ycli
{
    /// <summary>
    /// Interaction logic for TableYcliControl.xaml
    /// </summary>
    public partial class TableYcliControl : TableControlBase
    {
        public TableYcliControl()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        protected override void InitialDataContext()
        {
            if (DataContext is TableBaseControlViewModel viewModel)
            {
                viewModel.SetInitialDataGrid(TableDataGridBase2);
            }

            // The two checks are independent, so a context matching both types gets both
            // assignments.
            if (DataContext is YcliSubContainerViewModel ycliSubContainerViewModel)
            {
                ycliSubContainerViewModel.TableYcliControlViewModel.TableNormalItems = TableDataGridBase;
                ycliSubContainerViewModel.TableYcliControlViewModel.TableSpecialItems = TableDataGridBase2;
            }

        }

    }
}
