/*
 * Code-behind for the reclaiming table control that passes its DataGridControl to the table view
 * model held in DataContext.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Reclaiming
{
  /// <summary>
  /// Interaktionslogik für TableReclaimingControl.xaml
  /// </summary>
  public partial class TableReclaimingControl : TableControlBase
  {
    public TableReclaimingControl()
    {
      InitializeComponent();
    }

    #region Overrides

    protected override void InitialDataContext()
    {
      // If DataContext is null or not a TableBaseControlViewModel, the grid is not passed on.
      var tableBaseControlViewModel = DataContext as TableBaseControlViewModel;

      if (tableBaseControlViewModel != null)
      {
        tableBaseControlViewModel.SetInitialDataGrid(DataGridControl);
      }
    }

    #endregion
  }
}
