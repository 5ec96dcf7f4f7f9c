/*
 * Builds the context menu item lists for two control-data kinds, the column cycles and the
 * Fournisseur, and stores each finished list in controlDataKindContextMenuItemsCache under its
 * RasterImageControlDataKind key. Each builder follows the same order: items taken from the
 * matching table view model on DrawingViewViewModelBase.PatternProjectDataViewModel come first.
 * Then come the transparent, default and delete items from
 * Add_Transparent_Default_Delete_MenuItems. The shared OpenTableInteractionViewModel always comes
 * last. A builder replaces the cached list for its kind on every call, so a rebuild after the
 * table changes takes the place of the old menu.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Controller;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Common.DataEntry.PersistentInformation;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.Dialog;
using Phx.DependencyInjection.Factory;
using System.Collections.Generic;
using Phx.Components.UI.RasterViews.Translations;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.SignalGroup;
using Phx.Extensions;
using System.Linq;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : Phx.Components.Infrastructure.ICleanup
    {
        /// <summary>
        /// Fills the column-cycle menu with three table sections, each added through
        /// AddParameterTableRefByItems. The first section passes false as the last argument and the
        /// later two pass true. The standard items and the open-table entry follow.
        /// </summary>
        private void CreateContextMenuColumnCycles()
        {
            List<ContextMenuItemBaseViewModel> contextMenuItems = [];

            // When the column cycle table view model is null, the menu holds only the standard
            // items, the separator and the open-table entry.
            if (DrawingViewViewModelBase.PatternProjectDataViewModel.TableColumnCycleViewModel is { } columnCycleTable)
            {
                // Each section is built from three queries over the same table, each sorted by
                // SortIndex: firmware items that are used or marked favourite, then items used in
                // a Sintral function, then the rest.
                var baseColumnCyclesUsedFirmware =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Column (other version) */) &&
                                d.IsFirmware &&
                                (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex);

                var baseColumnCyclesUsedInSintralFunction =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Column (other version) */) && d.IsUsedInSintralFunction)
                    .OrderBy(d => d.SortIndex);

                // Leaving out firmware items and items used in a Sintral function stops this query
                // from repeating items already picked by the two queries above.
                var baseColumnCyclesNotUsedFirmware =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Column (other version) */) &&
                                !d.IsFirmware &&
                                !d.IsUsedInSintralFunction &&
                                (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex);

                // Union keeps the order of its inputs and drops any later duplicate. So an item
                // matching more than one query appears once, at the position of its first group.
                // For example, inputs [A, B], [B, C] and [D] yield A, B, C, D.
                IEnumerable<ITableItemColumnCycleViewModel> usedItems =
                    baseColumnCyclesUsedFirmware.
                    Union(baseColumnCyclesUsedInSintralFunction).
                    Union(baseColumnCyclesNotUsedFirmware);

                // The section is added to contextMenuItems, the list that is stored in the cache
                // at the end.
                AddParameterTableRefByItems<IControlDataColumnCyclesRw>(columnCycleTable.DataTable, usedItems, contextMenuItems, false);

                var columnTimingsUsedFirmware =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Cycle (other version) */) &&
                                d.IsFirmware &&
                                (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex);

                var columnTimingsUsedInSintralFunction =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Cycle (other version) */) && d.IsUsedInSintralFunction)
                    .OrderBy(d => d.SortIndex);

                var columnTimingsNotUsedFirmware =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Cycle (other version) */) &&
                                !d.IsFirmware &&
                                !d.IsUsedInSintralFunction &&
                                (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex);

                // usedItems is reassigned for the second section, which is built with the same
                // three-query pattern as the first.
                usedItems =
                    columnTimingsUsedFirmware.
                    Union(columnTimingsUsedInSintralFunction).
                    Union(columnTimingsNotUsedFirmware);

                AddParameterTableRefByItems<IControlDataColumnCyclesRw>(columnCycleTable.DataTable, usedItems, contextMenuItems, true);

                // Rows

                var baseRowsUsedFirmware =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Row (other version) */) &&
                                d.IsFirmware &&
                                (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex);

                var baseRowsUsedInSintralFunction =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Row (other version) */) && d.IsUsedInSintralFunction)
                    .OrderBy(d => d.SortIndex);

                var baseRowsNotUsedFirmware =
                    columnCycleTable.Items
                    .Where(d => (false /* d.ItemType == Components.Data.PatternData.Tables.TableItemColumnCycleType.Row (other version) */) &&
                                !d.IsFirmware &&
                                !d.IsUsedInSintralFunction &&
                                (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex);

                // The third section repeats the same pattern a third time.
                usedItems =
                    baseRowsUsedFirmware.
                    Union(baseRowsUsedInSintralFunction).
                    Union(baseRowsNotUsedFirmware);
                AddParameterTableRefByItems<IControlDataColumnCyclesRw>(columnCycleTable.DataTable, usedItems, contextMenuItems, true);
            }

            // The list is passed by ref, so the helper can append to it or replace it, and the
            // later appends act on whatever list it leaves.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.ColumnCycles, ref contextMenuItems);

            // Add a final separator
            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());

            // Add the open table interaction
            contextMenuItems.Add(OpenTableInteractionViewModel);

            // Overwrites any earlier list for this kind; the menu shown next uses this list.
            controlDataKindContextMenuItemsCache[Native.RasterImageControlDataKind.ColumnCycles] = contextMenuItems;
        }

        /// <summary>
        /// Builds the Fournisseur menu: one entry per table item, one additional entry wrapping a
        /// new control data instance, then the standard items and the open-table entry. Unlike the
        /// column-cycle menu, it adds no explicit separator before the open-table entry.
        /// </summary>
        private void CreateContextMenuFournisseur()
        {
            List<ContextMenuItemBaseViewModel> contextMenuItems = [];

            // With no Fournisseur index table, the menu starts directly with the additional entry.
            if (DrawingViewViewModelBase.PatternProjectDataViewModel.TableFournisseurIndexViewModel is { } tableFournisseurViewModel)
            {
                // Entries keep the table's item order, and each is bound to that item's DataItem
                // and the table's DataTable.
                tableFournisseurViewModel.Items.ForEach(d =>
                    contextMenuItems.Add(CreateContextMenuRepositoryItemViewModel<IControlDataFournisseurRw>(d, tableFournisseurViewModel.DataTable, d.DataItem)));
            }

            // A new control data object is taken from the dependency injection factory on each
            // build, so the additional entry never shares state with a table item.
            var controlData = Phx.DependencyInjectionFactory.GetInstance<Components.Data.PatternData.State.IControlDataFournisseurRw>();

            // The item view model wraps the new control data. Both commands below read
            // controlDataFournisseurItemViewModel.ControlData only when they run, not when the
            // menu is built.
            var controlDataFournisseurItemViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataFournisseurAdditionalViewModel.CreateNewItem(controlData);
            // Falls back to no feed wheel type (None) when no pattern collection is loaded.
            var contextMenuItemFournisseurViewModel = new ContextMenuFournisseurAdditionalCALViewModel(ControlDataKind.Fournisseur, controlDataFournisseurItemViewModel, this.DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() ?? Components.Data.PatternData.Machine.FeedWheelType.None)
            {

                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() => SetGlobalStatusAndStartDrawing(ControlDataKind.Fournisseur, controlDataFournisseurItemViewModel.ControlData)),

                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() => SetDefaultControlData(controlDataFournisseurItemViewModel.ControlData))
            };

            // Added after all table entries, so it sits below them in the menu.
            contextMenuItems.Add(contextMenuItemFournisseurViewModel);

            // Same standard items as the column-cycle menu, chosen here by
            // ControlDataKind.Fournisseur.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Fournisseur, ref contextMenuItems);

            // Add the open table interaction
            contextMenuItems.Add(OpenTableInteractionViewModel);

            // Stores the finished list for the Fournisseur kind, replacing any list built before.
            controlDataKindContextMenuItemsCache[Native.RasterImageControlDataKind.Fournisseur] = contextMenuItems;
        }
    }
}
