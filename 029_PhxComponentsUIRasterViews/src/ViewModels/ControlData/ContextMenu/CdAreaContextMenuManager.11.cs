/*
 * Builds the context menu for stitch-length control data, front or rear, chosen by the generic
 * type argument, and stores it in a per-kind cache. Entries come from the project's stitch length
 * table in two passes through AddParameterTableRefByItems, followed by the shared
 * transparent/default/delete items, a separator and the open-table entry. The finished list is
 * stored in controlDataKindContextMenuItemsCache, so later lookups for that kind reuse it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xaml.Behaviors.Core;
using Phx.Components.Data;
using Phx.Components.Data.Patterndata.Base;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Base;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.DrawingView;
using Phx.Components.Language.Global;
using Phx.Components.Native;
using Phx.Components.Native.Rastering;
using Phx.Components.Native.Rastering.Meanders;
using Phx.Components.UI.Common;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Helper;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.Helper;
using Phx.Components.UI.RasterViews.ViewModels.Helpers;
using Phx.Components.Utilities;
using Phx.Components.ViewModelFactory.Base.Station;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Drawing.Container;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.SintralFunctionParameter.FunctionParameter.Drawing.Bases.Graphics;
using Phx.Components.ViewModelFactory.SintralFunctionParameter.FunctionParameter.State.DrawingViewObject.ControlData;
using Phx.Components.ViewModelFactory.SintralFunctionParameter.FunctionParameter.State.DrawingViewObject.ControlData.Bases;
using Phx.Components.ViewModelFactory.SintralFunctionParameter.FunctionParameter.State.DrawingViewObject.ControlData.Contents;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        /// <summary>
        /// T selects the menu by its exact interface type, so a type that only derives from one of
        /// the two stitch-length interfaces does not match.
        /// </summary>
        private void CreateContextMenuStitchLength<T>() where T : IControlDataBaseRw
        {
            // Any T other than the front or rear interface returns here without building a list,
            // so the cache entry for that kind is left as it was.
            ControlDataKind ctrlDataKind;
            if (typeof(T) ==
                typeof(IControlDataStitchLengthFrontRw))
                ctrlDataKind = ControlDataKind.StitchLengthFront;
            else if (typeof(T) ==
                     typeof(IControlDataStitchLengthRearRw))
                ctrlDataKind = ControlDataKind.StitchLengthRear;
            else
                return;

            // A new list is built on each call, so items from an earlier build never carry over.
            var lCustomContextMenuItems = new List<ContextMenuItemBaseViewModel>();

            var pTableStitchLengthVm = DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthViewModel;
            // With no stitch length table, the table-based entries are skipped, but the default
            // items, separator and open-table entry are still added and cached.
            if (pTableStitchLengthVm != null)
            {
                // Specials
                var lUsedSitchLength = pTableStitchLengthVm.Items.Where(d =>
                        false /* d.ItemType == TableItemStitchLengthType.Special (other version) */ && (d.IsUsed || d.IsFavorite || d.IsUsedInSintralFunction))
                    .OrderBy(itm => itm.NpIndex);

                // This first pass appends its entries before the standard stitch lengths, so they
                // appear at the top of the menu.
                AddParameterTableRefByItems<T>(pTableStitchLengthVm.DataTable, lUsedSitchLength, lCustomContextMenuItems, false);

                // Stitch Lengths: first all FIRMWARE-Stitch Lengths, then those used in Sintral functions, then all others
                var ls = pTableStitchLengthVm.Items.Where(d =>
                        false /* d.ItemType == TableItemStitchLengthType.Standard (other version) */ &&
                        d is { IsFirmware: true, IsUsedInSintralFunction: false } && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex).Union(
                        pTableStitchLengthVm.Items.Where(d =>
                                false /* d.ItemType == TableItemStitchLengthType.Standard (other version) */ &&
                                d is { IsUsedInSintralFunction: true })
                            .OrderBy(d => d.SortIndex)).Union(
                        pTableStitchLengthVm.Items.Where(d =>
                                false /* d.ItemType == TableItemStitchLengthType.Standard (other version) */ && d is { IsUsedInSintralFunction: false, IsFirmware: false } &&
                                (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex));

                AddParameterTableRefByItems<T>(pTableStitchLengthVm.DataTable, ls, lCustomContextMenuItems, true);
            }

            // The list is passed by ref, so the callee may replace it, and the steps below act on
            // whatever list it leaves.
            Add_Transparent_Default_Delete_MenuItems(ctrlDataKind, ref lCustomContextMenuItems);

            lCustomContextMenuItems.Add(
                new ContextMenuItemSeparatorViewModel());

            // The open-table entry is a shared instance and is placed last, below the separator.
            lCustomContextMenuItems.Add(OpenTableInteractionViewModel);

            // The enum value is cast to the cache's key type, and assigning through the indexer
            // overwrites any list cached earlier for this kind.
            controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)ctrlDataKind] = lCustomContextMenuItems;
        }
    }
}
