/*
 * Builds the context menu for the take-down main control data kind and caches its items. Entries
 * from the take-down main table are added first through AddParameterTableRefByItems, in two passes
 * over the same table. Next comes a W0 take-down entry whose commands and value accessors all
 * share one control data instance. The common transparent, default and delete entries, a separator
 * and the table opener follow. The finished list replaces any earlier one for this kind in
 * controlDataKindContextMenuItemsCache.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Interfaces;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.Overlays;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// Kontextmenü für den Flächenbereich.
    /// </summary>
    public partial class CdAreaContextMenuManager : ICleanup
    {
        /// <summary>
        /// Fills a new list in menu order and stores it in the cache at the end, so calling it
        /// again rebuilds the menu rather than adding to the old one.
        /// </summary>
        private void CreateContextMenuTakeDownMain()
        {
            // The order of the Add calls below is the order in which the entries appear in the
            // menu.
            List<ContextMenuItemBaseViewModel> items = [];

            //
            // Abnahmebefehl
            //
            ITableTakeDownMainViewModel? tableViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownMainViewModel;
            // Without a table view model the table entries are left out, but the W0 entry and the
            // common entries are still built.
            if (tableViewModel != null)
            {
                // Three groups are chained with Union, each sorted by SortIndex: firmware entries
                // that are used or favourites, then entries used in a Sintral function, then the
                // remaining used or favourite entries. Union keeps the first occurrence of an
                // item, so an item that matches two groups is listed only once, at its earlier
                // position.
                var tableItems =
                    tableViewModel.Items.Where(d => false /* d.ItemType == TableItemTakeDownMainType.TakeDownMain (other version) */ &&
                           d.IsFirmware &&
                          (d.IsUsed ||
                           d.IsFavorite)).OrderBy(d => d.SortIndex)
                    .Union(tableViewModel.Items.Where(d => false /* d.ItemType == TableItemTakeDownMainType.TakeDownMain (other version) */ &&
                                                           d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex
                           ))
                    .Union(tableViewModel.Items.Where(d => false /* d.ItemType == TableItemTakeDownMainType.TakeDownMain (other version) */ &&
                                                          !d.IsFirmware &&
                                                          !d.IsUsedInSintralFunction &&
                                                          (d.IsUsed ||
                                                           d.IsFavorite)).OrderBy(d => d.SortIndex
                           )
                          );
                // The null-forgiving operator on DataTable means this call relies on the table
                // view model always having a data table.
                AddParameterTableRefByItems<IControlDataTakeDownMainRw>(tableViewModel.DataTable!, tableItems, items);


                //
                // CD-Nullstich
                //
                tableItems = tableViewModel.Items.Where(d => false /* d.ItemType == TableItemTakeDownMainType.PlotSurface (other version) */ &&
                               d.IsFirmware &&
                              (d.IsUsed ||
                               d.IsFavorite)).OrderBy(d => d.SortIndex)
                        .Union(tableViewModel.Items.Where(d => false /* d.ItemType == TableItemTakeDownMainType.PlotSurface (other version) */ &&
                                                               d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex
                               ))
                        .Union(tableViewModel.Items.Where(d => false /* d.ItemType == TableItemTakeDownMainType.PlotSurface (other version) */ &&
                                                              !d.IsFirmware &&
                                                              !d.IsUsedInSintralFunction &&
                                                              (d.IsUsed ||
                                                               d.IsFavorite)).OrderBy(d => d.SortIndex
                               )
                              );
                // This second pass over the same table view model appends its entries after those
                // from the first pass and passes true as an extra argument.
                AddParameterTableRefByItems<IControlDataTakeDownMainRw>(tableViewModel.DataTable!, tableItems, items, true);
            }


            //
            // Eigenschaften-Menü für den Abnahme-Befehl
            //

            Action<IRepositoryBindingBase, object> SetValue = (vmItem, value) => ((IControlDataItemTakeDownMainAdditionalViewModel)vmItem).Value = ushort.Parse(value.ToString()!);
            // SetValue and GetValue both cast the item to the additional take-down view model.
            // SetValue parses the value's text as a ushort, so text such as "300" is stored as
            // 300, while non-numeric text or a number outside 0 to 65535, such as "70000", makes
            // ushort.Parse throw.
            Func<IRepositoryBindingBase, object?> GetValue = (vmItem) => ((IControlDataItemTakeDownMainAdditionalViewModel)vmItem).Value;

            // A new instance is requested and set to W0 before it is used, and this same instance
            // is captured by both menu commands below.
            IControlDataTakeDownMainRw cdW0 = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>();
            cdW0.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.W0);

            var dataRepoViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTakeDownMainAdditionalViewModel;

            // CreateNewItem wraps cdW0 in the additional data repository; clicking the entry
            // starts drawing with W0, and the default command makes W0 the default control data.
            ContextMenuTakeDownMainW0ViewModel contextMenu = new(ControlDataKind.TakeDownMain, dataRepoViewModel.CreateNewItem(cdW0))
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() => { SetGlobalStatusAndStartDrawing(ControlDataKind.TakeDownMain, cdW0); }),
                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() => { SetDefaultControlData(cdW0); }),
                SetValue = SetValue,
                GetValue = GetValue,
            };

            IPatternProjectData? patternProjectData = DrawingViewViewModelBase.PatternProjectData;
            if (patternProjectData != null && false /* patternProjectData.ProjectKind == PatternProjectKind.TubeBand (other version) */ ||
                patternProjectData != null && false /* patternProjectData.ProjectKind == PatternProjectKind.Fan (other version) */)
            {
                // Even in those projects, the take-down data is shown only when the machine
                // reports band take-down as available.
                // contextMenu.TakeDownDataVisibility = patternProjectData.PatternCollection.MachineData.Attrib.BandTakeDown.IsAvailable ? UiTakeDownDataVisibility.Visible : UiTakeDownDataVisibility.Collapsed; (other version: tube band and fan projects only, no Visible/Collapsed here)
            }

            // The W0 entry follows all table entries.
            items.Add(contextMenu);
            // items is passed by ref, so after the call the variable holds whatever list the
            // helper leaves in it.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.TakeDownMain, ref items);


            // Separates the entries above from the table opener, which is always the last entry.
            items.Add(new ContextMenuItemSeparatorViewModel()); // Separator

            items.Add(OpenTableInteractionViewModel);

            // Indexer assignment overwrites any list cached earlier for this kind.
            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.TakeDownMain] = items;
        }
    }
}
