/*
 * Builds the context-menu item lists for reclaiming control data (front or rear) and for row range
 * marks, and stores each list in controlDataKindContextMenuItemsCache under its kind cast to
 * RasterImageControlDataKind. Each list is assembled in a fixed order: table-derived entries
 * first, then the entries from Add_Transparent_Default_Delete_MenuItems, then a separator and
 * OpenTableInteractionViewModel as the last entry. Both builders read shared state from
 * DrawingViewViewModelBase. A builder that returns early leaves whatever list was cached before
 * for that kind in place.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Base;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.MenuProvider;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Translation;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using TableReclaimingType = Phx.Components.Data.PatternData.Tables.TableItemReclaimingType;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
  public partial class CdAreaContextMenuManager : ICleanup
  {
    #region CreateContextMenuReclaiming

    /// <summary>
    /// The type argument alone selects the kind, ReclaimingFront or ReclaimingRear; any other T
    /// returns at once without writing to the cache.
    /// </summary>
    private void CreateContextMenuReclaiming<T>() where T : IControlDataBaseRw
    {
      ControlDataKind controlDataKind;
      if (typeof(T) == typeof(IControlDataReclaimingFrontRw))
        controlDataKind = ControlDataKind.ReclaimingFront;
      else if (typeof(T) == typeof(IControlDataReclaimingRearRw))
        controlDataKind = ControlDataKind.ReclaimingRear;
      else return;

      #region Create

      var items = new List<ContextMenuItemBaseViewModel>();
      // The null-conditional access yields null when PatternProjectDataViewModel is null, so the
      // table section is skipped; the default entries and the open-table entry are still cached.
      var tableReclaimingViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel?.TableReclaimingViewModel;

      if (tableReclaimingViewModel != null)
      {

        // The expression unions three sequences, each ordered by SortIndex; Union keeps the first
        // occurrence of an item and drops later duplicates, so the groups appear in the order
        // written.
        IEnumerable<ITableItemReclaimingViewModel> visibleTableItems =

            tableReclaimingViewModel.Items
                .Where(d => false /* d.ItemType == TableReclaimingType.Parameter (other version) */
                            && d.IsFirmware && (d.IsUsed || d.IsFavorite))
                .OrderBy(d => d.SortIndex)        // Sortierung zuletzt

            .Union(
                tableReclaimingViewModel.Items
                    .Where(d => false /* d.ItemType == TableReclaimingType.Parameter (other version) */
                                && d.IsUsedInSintralFunction)
                    .OrderBy(d => d.SortIndex)    // Sortierung zuletzt
            )

            .Union(
                tableReclaimingViewModel.Items
                    .Where(d => false /* d.ItemType == TableReclaimingType.Parameter (other version) */
                                && !d.IsFirmware
                                && !d.IsUsedInSintralFunction
                                && (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex)    // Sortierung zuletzt
            );

        // Items are appended to the shared list in place, so the call order here fixes the menu
        // order.
        AddParameterTableRefByItems<T>(tableReclaimingViewModel.DataTable, visibleTableItems, items, false);

        visibleTableItems =

            tableReclaimingViewModel.Items
                .Where(d => false /* d.ItemType == TableReclaimingType.Function (other version) */ && d.IsFirmware
                                                                        && (d.IsUsed || d.IsFavorite))
                .OrderBy(d => d.SortIndex)        // Sortierung zuletzt

            .Union(
                tableReclaimingViewModel.Items
                    .Where(d => false /* d.ItemType == TableReclaimingType.Function (other version) */
                                && d.IsUsedInSintralFunction)
                    .OrderBy(d => d.SortIndex)        // Sortierung zuletzt
            )

            .Union(
                tableReclaimingViewModel.Items
                    .Where(d => false /* d.ItemType == TableReclaimingType.Function (other version) */
                                && !d.IsFirmware
                                && !d.IsUsedInSintralFunction
                                && (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex)        // Sortierung zuletzt
            );

        AddParameterTableRefByItems<T>(tableReclaimingViewModel.DataTable, visibleTableItems, items, true);
      }

      #endregion

      // The list is passed by ref, so the helper appends to the same list that is cached below.
      Add_Transparent_Default_Delete_MenuItems(controlDataKind, ref items);

      items.Add(new ContextMenuItemSeparatorViewModel());
      items.Add(OpenTableInteractionViewModel);

      // The cache entry is overwritten on every call, so a rebuild replaces the previous menu for
      // this kind.
      controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)controlDataKind] = items;
    }

    #endregion  CreateContextMenuReclaiming

    #region CreateContextMenuRowRangeMarks

    private void CreateContextMenuRowRangeMarks()
    {
      var items = new List<ContextMenuItemBaseViewModel>();
      // The view model stays null unless the state data matches one of the two checks below.
      ITableRowRangeMarkViewModel tableRowRangeMarkViewModel = null;
      var stateData = DrawingViewViewModelBase.StateData;

      // Color-arrangement state is tested first, so state data that implements both interfaces
      // takes its row range marks from the color arrangement.
      if (stateData is IColorArrangementStateData colorArrangementStateData)
      {
        tableRowRangeMarkViewModel = Factory.GetTableRowRangeMarkViewModel(colorArrangementStateData.ColorArrangement.TableRowRangeMark);
      }
      else if (stateData is IModuleStateData moduleStateData)
      {
        tableRowRangeMarkViewModel = Factory.GetTableRowRangeMarkViewModel(moduleStateData.Module.TableRowRangeMark);
      }

      // Returning here skips the cache write, so any earlier RowRangeMarks list stays in the cache
      // unchanged.
      if (tableRowRangeMarkViewModel == null)
      {
        return;
      }

      #region TableRowRangeMarks

      // The "Start" header is added only when at least one start element exists, so the menu shows
      // no empty section.
      if (tableRowRangeMarkViewModel.Items.Any(d => d.IsStartElementValue))
      {
        items.Add(new ContextMenuTableHeaderItemViewModel(TableKind.RowRangeMark, false) { HeaderText = TranslationManager.Translation["SymbolView_MenuItem_Start"].ToString() });

        // Start elements are ordered by Key; group-head entries become headers created with true
        // as their second argument, and all others become selectable repository items for
        // IControlDataRowRangeMarksRw.
        tableRowRangeMarkViewModel.Items.Where(d => d.IsStartElementValue).OrderBy(d => d.Key)
          .ForEach(d =>
          {
            if (d.IsGroupHeadValue)
            {
              items.Add(new ContextMenuTableHeaderItemViewModel(TableKind.RowRangeMark, true)
              {
                HeaderText = d.Description
              });
            }
            else
            {
              items.Add(CreateContextMenuRepositoryItemViewModel<IControlDataRowRangeMarksRw>(d,
  tableRowRangeMarkViewModel.DataTable, d.DataItem));
            }
          });
      }

      #endregion  TableRowRangeMarks

      // Each group gets a pair of numbers and a translated header text; for example, the bind-off
      // group receives 30200 and 30299.
      AddRowRangeMarkItemGroup(items, tableRowRangeMarkViewModel, 30100, 30199, TranslationManager.Translation["SymbolView_MenuItem_KnitInBeforeStart"].ToString());
      AddRowRangeMarkItemGroup(items, tableRowRangeMarkViewModel, 30200, 30299, TranslationManager.Translation["SymbolView_MenuItem_BindOff"].ToString());

      // The third group, 30300 to 30399, is added only when the state view model reports
      // IsStateKw.
      if (DrawingViewViewModelBase.StateDataBaseViewModel.IsStateKw)
      {
        AddRowRangeMarkItemGroup(items, tableRowRangeMarkViewModel, 30300, 30399, TranslationManager.Translation["SymbolView_MenuItem_StartKw"].ToString());
      }

      // The separator divides the row range mark groups from the transparent, default and delete
      // entries.
      items.Add(new ContextMenuItemSeparatorViewModel());

      Add_Transparent_Default_Delete_MenuItems(ControlDataKind.RowRangeMarks, ref items);

      items.Add(new ContextMenuItemSeparatorViewModel());
      items.Add(OpenTableInteractionViewModel);

      // The result is cached under the RowRangeMarks kind, cast in the same way as the reclaiming
      // lists.
      controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)ControlDataKind.RowRangeMarks] = items;
    }

    #endregion  CreateContextMenuRowRangeMarks
  }
}
