/*
 * Hosts the YPI table. The control passes its data grid to a TableBaseControlViewModel
 * DataContext. TableYpiController builds the control and a TableYpiControlViewModel in Init, binds
 * them through DataContext, and in Cleanup releases the view model and drops both references.
 */
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Events;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ypi
{
  public partial class TableYpiControl : TableControlBase
  {
    public TableYpiControl()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Acts only when the DataContext is already a TableBaseControlViewModel; otherwise the grid is
    /// not handed over.
    /// </summary>
    protected override void InitialDataContext()
    {
      if (this.DataContext is TableBaseControlViewModel viewModel)
      {
        viewModel.SetInitialDataGrid(this.DataGridControl);
      }
    }
  }

  public class TableYpiController
  {
    private TableYpiControl view;
    private TableYpiControlViewModel viewModel;

    public System.Windows.FrameworkElement View
    {
      get { return this.view; }
    }

    public void Init(ITableYpiViewModel tableYpiViewModel)
    {
      //Create View
      this.view = new TableYpiControl();

      //Create ViewModel
      this.viewModel = new TableYpiControlViewModel(tableYpiViewModel);

      //Connect View with ViewModel
      this.view.DataContext = this.viewModel;
    }

    /// <summary>
    /// Requires Init first; before Init, or after an earlier Cleanup, viewModel is null and the
    /// call throws a NullReferenceException.
    /// </summary>
    public void Cleanup()
    {
      this.viewModel.Cleanup();
      this.viewModel = null;
      this.view = null;
    }
  }
}
