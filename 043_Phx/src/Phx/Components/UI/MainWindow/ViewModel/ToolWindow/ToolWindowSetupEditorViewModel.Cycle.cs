/*
 * Brings the setup editor tool window's cycle and column-cycle tables into view and highlights the
 * rows whose keys are passed in. Each keyed method first opens the relevant tab. It then filters
 * that table's item lists by key, and by item type except in ShowCycleIfVisible. The matches go to
 * the list's ScrollAndSelectedItem. Cycle rows and counter rows are filtered separately, so one
 * key array can select items of both kinds.
 */
#region

using System.Linq;
using Microsoft.Win32;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.ViewModelFactory.PatternData;
using Dalranix.Cps.VmControls.ApplicationService;

#endregion

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel
{
    /// <summary>
    /// Selects main items only: a cycle row must be Direct or CycleSwitch, and a counter row must
    /// be Counter, each with IsMainItem set. A key that matches a row of another type, or a
    /// non-main row, is ignored.
    /// </summary>
    public void ShowCycleMainItems(Key16[] keys)
    {
        ShowCycle();
        var cycles = ToolWindowContentViewModel.CycleContainerViewModel
            .TableCycleOverviewControlViewModel.CycleViewModel.InternalItems
            .Where(itm => keys.Contains(itm.ItemViewModel.Key)
            && (itm.ItemViewModel.ItemType == TableItemCycleType.Direct
            || itm.ItemViewModel.ItemType == TableItemCycleType.CycleSwitch) /* other version: Line || Arc, the cycle table's rows */
            && itm.IsMainItem).ToList();
        var counters = ToolWindowContentViewModel.CycleContainerViewModel
            .TableCycleOverviewControlViewModel.CounterViewModel.InternalItems
            .Where(itm => keys.Contains(itm.ItemViewModel.Key)
            && itm.ItemViewModel.ItemType == TableItemCycleType.Counter /* StitchCount */
            && itm.IsMainItem).ToList();
        // ScrollAndSelectedItem is called only for a list with at least one match, so a list
        // without matches is left untouched by this method.
        if (cycles.Any())
        {
            ToolWindowContentViewModel.CycleContainerViewModel.TableCycleOverviewControlViewModel.CycleViewModel.ScrollAndSelectedItem(cycles);
        }
        if (counters.Any())
        {
            ToolWindowContentViewModel.CycleContainerViewModel.TableCycleOverviewControlViewModel.CounterViewModel.ScrollAndSelectedItem(counters);
        }
    }

    public void ShowCycleIfVisible(Key16[] keys)
    {
        // Unlike ShowCycleMainItems, this does nothing while the tool window is closed. It matches
        // by key alone, with no item-type or main-item filter.
        if(!IsOpen) return;
        ShowCycle();
        var cycles = ToolWindowContentViewModel.CycleContainerViewModel
            .TableCycleOverviewControlViewModel.CycleViewModel.InternalItems
            .Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        var counters = ToolWindowContentViewModel.CycleContainerViewModel
            .TableCycleOverviewControlViewModel.CounterViewModel.InternalItems
            .Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        // Both lists are passed on even when empty, unlike the guarded calls in the other keyed
        // methods.
        ToolWindowContentViewModel.CycleContainerViewModel.TableCycleOverviewControlViewModel.CycleViewModel.ScrollAndSelectedItem(cycles);
        ToolWindowContentViewModel.CycleContainerViewModel.TableCycleOverviewControlViewModel.CounterViewModel.ScrollAndSelectedItem(counters);
    }
    
    public void ShowColumnCycle()
    {
        Show();
        ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.ColumnCycle;
    }
    /// <summary>
    /// Works like ShowCycleMainItems but on the column-cycle tab, and without an IsMainItem filter.
    /// </summary>
    public void ShowColumnCycle(Key16[] keys)
    {
        ShowColumnCycle();
        var cycles = ToolWindowContentViewModel.ColumnCycleContainerViewModel
            .TableColumnCycleOverviewControlViewModel.CycleViewModel.InternalItems
            .Where(itm => keys.Contains(itm.ItemViewModel.Key)
            && (itm.ItemViewModel.ItemType == TableItemColumnCycleType.Direct
            || itm.ItemViewModel.ItemType == TableItemColumnCycleType.CycleSwitch) /* other version: Line || Arc */).ToList();
        // Counter rows are taken from the same CycleViewModel list as the cycle rows, and are also
        // scrolled to through that list below.
        var counters = ToolWindowContentViewModel.ColumnCycleContainerViewModel
            .TableColumnCycleOverviewControlViewModel.CycleViewModel.InternalItems
            .Where(itm => keys.Contains(itm.ItemViewModel.Key)
            && itm.ItemViewModel.ItemType == TableItemColumnCycleType.Counter /* StitchCount */).ToList();
        // Because there are two separate calls, when both kinds match
        // CycleViewModel.ScrollAndSelectedItem runs twice, with the counters last.
        if (cycles.Any())
        {
            ToolWindowContentViewModel.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel.CycleViewModel.ScrollAndSelectedItem(cycles);
        }
        if (counters.Any())
        {
            ToolWindowContentViewModel.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel.CycleViewModel.ScrollAndSelectedItem(counters);
        }

    }
}
