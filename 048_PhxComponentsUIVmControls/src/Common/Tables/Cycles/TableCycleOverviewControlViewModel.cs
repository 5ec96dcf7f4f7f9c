/*
 * Splits one cycle table view model into two grid view models built on the same source, one typed
 * for cycle switches and one for counters, and coordinates them. The table filter is read from the
 * cycle child and written to both, so the two grids always show the same filter. Keyboard events
 * are passed only to a child whose data grid currently holds keyboard focus. Cleanup is passed on
 * to both children.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.DevHelpTopics;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.Tables.Cycles;

[HelpTopic(HelpTopicId.MainView_Table_CyclesAndCounters)]
public class TableCycleOverviewControlViewModel : ToolWindowContentViewModelBase
{
    public TableCycleOverviewControlViewModel(ITableCycleViewModel tableBaseViewModel)
    {
        CycleViewModel = new TableCycleControlViewModel(tableBaseViewModel, TableItemCycleType.CycleSwitch);
        CounterViewModel = new TableCycleControlViewModel(tableBaseViewModel, TableItemCycleType.Counter);
    }

    /// <summary>
    /// Read from the cycle child only; both children are built from the same tableBaseViewModel.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel
    {
        get
        {
            return CycleViewModel.PatternProjectDataViewModel;
        }
    }

    public TableCycleControlViewModel CounterViewModel { get; }
    public TableCycleControlViewModel CycleViewModel { get; }

    public TableFilter ActiveTableFilter
    {
        get => CycleViewModel.ActiveTableFilter;
        // The new value is compared with the cycle child's filter, then written to both children
        // with one change notification; assigning the current value does nothing.
        set
        {
            if (ActiveTableFilter != value)
            {
                CycleViewModel.ActiveTableFilter = value;
                CounterViewModel.ActiveTableFilter = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The cycle grid has priority: if it holds focus, its result is returned and the counter grid
    /// is never asked. The result is false when neither grid has focus or a grid has not been
    /// assigned yet.
    /// </summary>
    public override bool HandleHotKey(KeyEventArgs e)
    {
        if (CycleViewModel.CurrentDataGrid is not null && CycleViewModel.CurrentDataGrid.IsKeyboardFocusWithin)
        {
            return CycleViewModel.HandleHotKey(e);
        }
        return CounterViewModel.CurrentDataGrid is not null && CounterViewModel.CurrentDataGrid.IsKeyboardFocusWithin && CounterViewModel.HandleHotKey(e);
    }

    /// <summary>
    /// Unlike hot keys, both grids are checked on their own, counter first, so whichever one has
    /// focus gets the key.
    /// </summary>
    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        if (CounterViewModel.CurrentDataGrid is not null && CounterViewModel.CurrentDataGrid.IsKeyboardFocusWithin)
        {
            CounterViewModel.HandlePreviewKeyUp(e);
        }
        if (CycleViewModel.CurrentDataGrid is not null && CycleViewModel.CurrentDataGrid.IsKeyboardFocusWithin)
        {
            CycleViewModel.HandlePreviewKeyUp(e);
        }
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        if (CounterViewModel.CurrentDataGrid is not null && CounterViewModel.CurrentDataGrid.IsKeyboardFocusWithin)
        {
            CounterViewModel.HandlePreviewKeyDown(e);
        }
        if (CycleViewModel.CurrentDataGrid is not null && CycleViewModel.CurrentDataGrid.IsKeyboardFocusWithin)
        {
            CycleViewModel.HandlePreviewKeyDown(e);
        }
    }

    public override void Cleanup()
    {
        CounterViewModel?.Cleanup();
        CycleViewModel?.Cleanup();
    }
}
