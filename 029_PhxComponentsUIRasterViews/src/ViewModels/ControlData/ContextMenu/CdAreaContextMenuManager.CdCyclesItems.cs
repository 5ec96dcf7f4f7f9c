/*
 * Builds the right-click menu for the cycles kind of control data in a raster view and caches it.
 * CreateContextMenuCycles runs three filtered queries over the project's cycle table view model
 * and hands each result to AddParameterTableRefByItems. It then appends the shared transparent,
 * default and delete entries, the open-table item, and a command that opens the multiply
 * switchable cycles dialog, with separators between the groups. The finished list is stored in
 * controlDataKindContextMenuItemsCache under the cycles kind. The dialog command resolves the
 * application service only when it runs.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.DependencyInjectionShared;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

public partial class CdAreaContextMenuManager
{
    /// <summary>
    /// Builds a new list on each call, so nothing from an earlier build is kept; it takes effect
    /// only through the cache write at the end.
    /// </summary>
    private void CreateContextMenuCycles() {
        var list = new List<ContextMenuItemBaseViewModel>();

        var dm = DrawingViewViewModelBase.PatternProjectDataViewModel.TableCycleViewModel;
        // Without a cycle table view model, the table entries are skipped and the menu holds only
        // the fixed items below.
        if (dm != null) {
            // Each group is the union of three sorted queries, so an item matched by more than one
            // query appears once, at its first position.
            var dataTables = dm.Items
                               .Where(d => false /* d.ItemType == TableItemCycleType.Default (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex)
                               .Union(dm.Items.Where(d => false /* d.ItemType == TableItemCycleType.Default (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex))
                               .Union(dm.Items.Where(d => false /* d.ItemType == TableItemCycleType.Default (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));

            // All three passes append to the same list in call order; only the second and third
            // pass true as the last argument.
            AddParameterTableRefByItems<IControlDataCyclesRw>(dm.DataTable, dataTables, list);

            dataTables = dm.Items
                           .Where(d => false /* d.ItemType == TableItemCycleType.Switchable (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex)
                           .Union(dm.Items.Where(d => false /* d.ItemType == TableItemCycleType.Switchable (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex))
                           .Union(dm.Items.Where(d => false /* d.ItemType == TableItemCycleType.Switchable (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));

            AddParameterTableRefByItems<IControlDataCyclesRw>(dm.DataTable, dataTables, list, true);

            dataTables = dm.Items
                           .Where(d => false /* d.ItemType == TableItemCycleType.Toggle (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex)
                           .Union(dm.Items.Where(d => false /* d.ItemType == TableItemCycleType.Toggle (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex))
                           .Union(dm.Items.Where(d => false /* d.ItemType == TableItemCycleType.Toggle (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));

            AddParameterTableRefByItems<IControlDataCyclesRw>(dm.DataTable, dataTables, list, true);
        }

        //First add the Default color
        Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Cycles, ref list);

        // Separators split the table and shared entries from the open-table item and the dialog
        // command.
        list.Add(new ContextMenuItemSeparatorViewModel());

        list.Add(OpenTableInteractionViewModel);

        list.Add(new ContextMenuItemSeparatorViewModel());

        var deleteAllMenuItem = new ContextMenuItemStandardViewModel {
            DisplayText = TranslationManager.Translation["SymbolView_ContextMenu_MultiSwitchCycle_Command"].ToString(),
            ContextMenuCdAreaActiveItemCommand = new ActionCommand(ContextMenuCyclesOpenMultiSwitchableDialogCommandExecute)
        };

        list.Add(deleteAllMenuItem);

        // The indexer assignment replaces any earlier menu cached for this kind instead of
        // throwing on a repeated key.
        controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)ControlDataKind.Cycles] = list;
    }

    private void ContextMenuCyclesOpenMultiSwitchableDialogCommandExecute()
    {
        // The service is resolved when the command executes, not when the menu is built.
        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

        var multiSwitchableCyclesService = applicationService.DialogContainerService.MultiplySwitchableCyclesDialogService;
        var dialog = multiSwitchableCyclesService.OpenDialog();
        // Init runs before DoNonModal, so the dialog is prepared before it is shown as a non-modal
        // window of the main window.
        dialog.Init();
        dialog.DoNonModal(System.Windows.Application.Current.MainWindow, true);
    }    
}
