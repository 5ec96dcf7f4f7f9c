/*
 * Builds the context menu for the carriage speed area and caches it for later use. It adds entries
 * drawn from the carriage speed table when that table exists, then the entries from
 * Add_Transparent_Default_Delete_MenuItems, a separator and the open-table entry.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Parameters;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Parameters.Base;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

public partial class CdAreaContextMenuManager : ICleanup
{
    #region Methoden

    #region Cornerstones

    #region Carriage Speed

    /// <summary>
    /// Builds the carriage speed area menu and stores it in the cache under CarriageSpeed,
    /// replacing any earlier list for that kind.
    /// </summary>
    private void CreateContextCarriageSpeed()
    {
        // Items are appended in display order, so each later step places its entries below those
        // already added.
        var result = new List<ContextMenuItemBaseViewModel>();   
        var ctableCarriageSpeed = this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableCarriageSpeedViewModel;
        // Without a carriage speed table the table-based entries are skipped, but the menu still
        // gets the default entries and the open-table entry.
        if (ctableCarriageSpeed != null)
        {
            AddParameterTableRefByItems<IControlDataCarriageSpeedRw>(ctableCarriageSpeed.DataTable, ctableCarriageSpeed.Items.Where(d => false /* d.ItemType is TableItemCarriageSpeedType.VehicleSeed or TableItemCarriageSpeedType.WiperSpeed (other version) */).OrderBy(d => d.SortIndex), result);

            // Each group is sorted by SortIndex on its own and the groups are joined in sequence.
            // Union drops duplicates and keeps the first occurrence, so an item matching more than
            // one group is listed once, in the earliest group.
            var speed = ctableCarriageSpeed.Items.Where(d => false /* d.ItemType == TableItemCarriageSpeedType.Speed (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex)
                .Union(ctableCarriageSpeed.Items.Where(d => false /* d.ItemType == TableItemCarriageSpeedType.Speed (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex))
                .Union(ctableCarriageSpeed.Items.Where(d => false /* d.ItemType == TableItemCarriageSpeedType.Speed (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));
            AddParameterTableRefByItems<IControlDataCarriageSpeedRw>(ctableCarriageSpeed.DataTable, speed, result, true);

            // This uses the same three-group pattern as the block above. It is added by a separate
            // call, so its entries follow the speed entries.
            var rows = ctableCarriageSpeed.Items.Where(d => false /* d.ItemType == TableItemCarriageSpeedType.RowsSpeed (other version) */ && d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex)
                .Union(ctableCarriageSpeed.Items.Where(d => false /* d.ItemType == TableItemCarriageSpeedType.RowsSpeed (other version) */ && d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex))
                .Union(ctableCarriageSpeed.Items.Where(d => false /* d.ItemType == TableItemCarriageSpeedType.RowsSpeed (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));
            AddParameterTableRefByItems<IControlDataCarriageSpeedRw>(ctableCarriageSpeed.DataTable, rows, result, true);
        }
        // The list is passed by ref, so the helper may append to it or replace it. The separator
        // and open-table entry come after this call and therefore always end the menu.
        Add_Transparent_Default_Delete_MenuItems(ControlDataKind.CarriageSpeed, ref result);

        result.Add(new ContextMenuItemSeparatorViewModel());
        result.Add(OpenTableInteractionViewModel);
        // The cache is keyed by RasterImageControlDataKind, while the helper above takes a
        // ControlDataKind.
        this.controlDataKindContextMenuItemsCache[RasterImageControlDataKind.CarriageSpeed] = result;
    }

    #endregion Carriage Speed

    #endregion

    #endregion
}
