/*
 * Builds the context-menu item lists for the Yci and Ycli control-data kinds and stores each list
 * in controlDataKindContextMenuItemsCache under its RasterImageControlDataKind key. Each method
 * reads its table view model from DrawingViewViewModelBase.PatternProjectDataViewModel, adds
 * table-derived entries first, then appends the shared transparent/default/delete entries and
 * OpenTableInteractionViewModel, each group set off by separators. The Yci menu is cached even
 * when its table is missing, while the Ycli menu is cached only when its table exists.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.PatternView.PatternViews.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
using Phx.Extensions;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        #region private methods


        #region Yci/Ycli

        /// <summary>
        /// Yci entries come first, then a separator, the shared transparent/default/delete entries,
        /// another separator and the open-table entry; the list is cached whether or not the table
        /// exists.
        /// </summary>
        private void CreateContextMenuYci()
        {
            var context_menu_items = new List<ContextMenuItemBaseViewModel>();

            var table = DrawingViewViewModelBase.PatternProjectDataViewModel.TableYciViewModel;
            if (table != null)
            {
                // Collects the items whose DataItem equals the table's Yc entry, so they are
                // placed ahead of any other Yci entries.
                var override_items = table.Items.Where(d => d.DataItem == table.DataTable.Yc).ToArray();
                // Skips the helper when no item matches, so an empty group adds nothing.
                if (override_items.Any())
                {
                    AddParameterTableRefByItems<IControlDataYciRw>(table.DataTable, override_items, context_menu_items, false);
                }

                var favorites_and_used_items =
                     table.Items.Where(d => false /* d.ItemType == TableItemYciType.Yci (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite))
                     .OrderBy(d => d.SortIndex).Union(
                     table.Items.Where(d => false /* d.ItemType == TableItemYciType.Yci (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex)).Union(
                     table.Items.Where(d => false /* d.ItemType == TableItemYciType.Yci (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite))
                     .OrderBy(d => d.SortIndex));
                AddParameterTableRefByItems<IControlDataYciRw>(table.DataTable, favorites_and_used_items, context_menu_items, true);

                // yi
                favorites_and_used_items =
                    table.Items.Where(d => d.DataItem != table.DataTable.Yc && false /* d.ItemType == TableItemYciType.Yi (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex).Union(
                    table.Items.Where(d => d.DataItem != table.DataTable.Yc && false /* d.ItemType == TableItemYciType.Yi (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex)).Union(
                    table.Items.Where(d => d.DataItem != table.DataTable.Yc && false /* d.ItemType == TableItemYciType.Yi (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));
                AddParameterTableRefByItems<IControlDataYciRw>(table.DataTable, favorites_and_used_items, context_menu_items, true);
            }

            // Added even when the table is null, so a Yci menu without a table starts with this
            // separator.
            context_menu_items.Add(new ContextMenuItemSeparatorViewModel());

            // Passed by ref, so the helper may replace the list, and the Adds that follow go to
            // whichever list it leaves behind.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Yci, ref context_menu_items);
            context_menu_items.Add(new ContextMenuItemSeparatorViewModel());
            context_menu_items.Add(OpenTableInteractionViewModel);
            // Overwrites any list cached earlier for Yci, so each call rebuilds the menu from the
            // current table state.
            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.Yci] =
                    context_menu_items;
        }
        
        /// <summary>
        /// When the table is null nothing is written to the cache, so any Ycli list cached earlier
        /// stays in place.
        /// </summary>
        private void CreateContextMenuYcli()
        {
            var context_menu_items = new List<ContextMenuItemBaseViewModel>();
            var table = DrawingViewViewModelBase.PatternProjectDataViewModel.TableYcliViewModel;

            if (table != null)
            {
                // A header for the Ycli table heads the menu, before the item entries.
                context_menu_items.Add(new ContextMenuTableHeaderItemViewModel(TableKind.Ycli, false));

                // OrderBy is a stable sort, so items sharing a SortIndex keep their order from
                // table.Items.
                var items = table.Items.OrderBy(d => d.SortIndex);

                // Each sorted item becomes one repository entry tied to the table's DataTable and
                // that item's DataItem.
                items.ForEach(d => context_menu_items.Add(CreateContextMenuRepositoryItemViewModel<IControlDataYcliRw>(d, table.DataTable, d.DataItem)));
                context_menu_items.Add(new ContextMenuItemSeparatorViewModel());
                Add_Transparent_Default_Delete_MenuItems(ControlDataKind.Ycli, ref context_menu_items);
                context_menu_items.Add(new ContextMenuItemSeparatorViewModel());
                context_menu_items.Add(OpenTableInteractionViewModel);
                // Replaces any earlier Ycli entry in the cache with the list built here.
                controlDataKindContextMenuItemsCache[RasterImageControlDataKind.Ycli] =
                context_menu_items;
            }
        }
        #endregion Yci/Ycli
        #endregion private methods
    }
}
