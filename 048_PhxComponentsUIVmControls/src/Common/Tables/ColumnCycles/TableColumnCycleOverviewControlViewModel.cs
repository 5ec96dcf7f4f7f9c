/*
 * Wraps a column-cycle table view model for display in a tool window and forwards keyboard input
 * to it only while its data grid holds keyboard focus. The constructor builds the one
 * TableColumnCycleControlViewModel, and the grid-facing properties delegate to it. Each key
 * handler first checks that a current data grid exists and has focus within it.
 */
using System.Windows.Input;
using Phx.Components.Data.PatternData.Help;
using Phx.Components.Data.PatternData.HotKeys;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts.Components;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Help;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;

namespace Phx.Components.UI.VmControls.Common.Tables.ColumnCycles
{
  [HelpTopic(HelpTopicId.OverviewTableControls)]
  public class TableColumnCycleOverviewControlViewModel : ToolWindowContentViewModelBase
  {
    #region Properties

    /// <summary>
    /// Read-through to the wrapped cycle view model, so both always report the same project data.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel => CycleViewModel.PatternProjectDataViewModel;

    public TableColumnCycleControlViewModel CycleViewModel { get; }

    /// <summary>
    /// Stores nothing itself: reads and writes go to CycleViewModel, and a change notification is
    /// raised only when the value differs.
    /// </summary>
    public TableFilter ActiveTableFilter
    {
      get
      {
        return CycleViewModel.ActiveTableFilter;
      }
      set
      {
        if (ActiveTableFilter != value)
        {
          CycleViewModel.ActiveTableFilter = value;
          OnAutoPropertyChanged();
        }
      }
    }


    #endregion
    #region Constructors

    public TableColumnCycleOverviewControlViewModel(ITableColumnCycleViewModel tableBaseViewModel)
    {
      CycleViewModel = new TableColumnCycleControlViewModel(tableBaseViewModel);
    }

    #endregion
    #region Overrides

    /// <summary>
    /// Returns false when there is no grid or the grid lacks focus. The &amp;&amp; short-circuits,
    /// so CycleViewModel.HandleHotKey runs only for a focused grid.
    /// </summary>
    public override bool HandleHotKey(KeyEventArgs e)
    {
      if (CycleViewModel.CurrentDataGrid == null)
      {
        return false;
      }

      return CycleViewModel.CurrentDataGrid.IsKeyboardFocusWithin && CycleViewModel.HandleHotKey(e);
    }
    
    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
      if (CycleViewModel.CurrentDataGrid == null)
      {
        return;
      }

      if (CycleViewModel.CurrentDataGrid.IsKeyboardFocusWithin)
      {
        CycleViewModel.HandlePreviewKeyUp(e);
      }
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
      if (CycleViewModel.CurrentDataGrid != null && CycleViewModel.CurrentDataGrid.IsKeyboardFocusWithin)
      {
        CycleViewModel.HandlePreviewKeyDown(e);
      }
    }

    /// <summary>
    /// The null-conditional makes this a no-op if CycleViewModel was never assigned.
    /// </summary>
    public override void Cleanup()
    {
      CycleViewModel?.Cleanup();
    }


    #endregion
  }
}
