/*
 * Builds the right-click menu item lists for the needle bed distance and presser foot correction
 * control data and stores each list in controlDataKindContextMenuItemsCache under its raster image
 * control data kind. Both methods read their table view model from
 * DrawingViewViewModelBase.PatternProjectDataViewModel. Each list holds table entries, then the
 * shared transparent, default and delete items, a separator and the shared
 * OpenTableInteractionViewModel.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        /// <summary>
        /// When the table view model is null nothing is built, and any list already cached for this
        /// kind stays in place.
        /// </summary>
        void CreateContextMenuNeedleBedDistance()
        {
            var tableNbDistanceViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.TableNeedleBedDistanceViewModel;
            var items = new List<ContextMenuItemBaseViewModel>();
            if (tableNbDistanceViewModel != null)
            {
                items.Add(new ContextMenuTableHeaderItemViewModel(TableKind.NeedleBedDistance, false));

                // Entries appear in ascending SortIndex order, one repository item per table item.
                var nbDistances = tableNbDistanceViewModel.Items.OrderBy(d => d.SortIndex);
                nbDistances.ForEach(d => items.Add(CreateContextMenuRepositoryItemViewModel<IControlDataNeedleBedDistanceRw>(d, tableNbDistanceViewModel.DataTable, d.DataItem)));

                items.Add(new ContextMenuItemSeparatorViewModel());
                // The list is passed by ref, so the cache below stores whatever list the helper
                // leaves in items.
                Add_Transparent_Default_Delete_MenuItems(ControlDataKind.NeedleBedDistance, ref items);

                items.Add(new ContextMenuItemSeparatorViewModel());
                items.Add(OpenTableInteractionViewModel);

                // Indexer assignment replaces an earlier list for this kind, so a rebuild
                // refreshes the cache instead of failing on a duplicate key.
                controlDataKindContextMenuItemsCache[Native.RasterImageControlDataKind.NeedleBedDistance] = items;
            }
        }

        void CreateContextMenuPresserFootCorrection()
        {
            var items = new List<ContextMenuItemBaseViewModel>();

            var tablePresserFootCorrectionViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel;
            // Unlike the needle bed distance menu, a missing table only skips the entries; the
            // cache below is still written.
            if (tablePresserFootCorrectionViewModel != null)
            {
                var results = tablePresserFootCorrectionViewModel.Items.
                    Where(d => false /* d.ItemType == TableItemPresserFootCorrectionType.Standard (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex).
                    Union(tablePresserFootCorrectionViewModel.Items.Where(d => false /* d.ItemType == TableItemPresserFootCorrectionType.Standard (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex)).
                    Union(tablePresserFootCorrectionViewModel.Items.Where(d => false /* d.ItemType == TableItemPresserFootCorrectionType.Standard (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));

                AddParameterTableRefByItems<IControlDataPresserFootCorrectionRw>(tablePresserFootCorrectionViewModel.DataTable, results, items, false);
            }

            // No separator is added before these items here, so they follow the table entries
            // directly.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.PresserFootCorrection, ref items);

            items.Add(new ContextMenuItemSeparatorViewModel());
            items.Add(OpenTableInteractionViewModel);

            controlDataKindContextMenuItemsCache[Native.RasterImageControlDataKind.PresserFootCorrection] = items;
        }
    }
}
