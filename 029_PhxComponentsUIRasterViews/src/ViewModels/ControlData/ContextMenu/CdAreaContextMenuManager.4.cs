/*
 * Builds the context menu item lists for several cd-area control data kinds and stores each list
 * in controlDataKindContextMenuItemsCache under the matching RasterImageControlDataKind. Most
 * kinds pass their repository's editable items to the generic
 * CreateContextMenuOfControlDataRepositoryItems helper. That helper turns every item into a menu
 * entry, appends a separator and the transparent/default/delete entries from
 * Add_Transparent_Default_Delete_MenuItems, and caches the result. MA, PresserFootE and
 * PresserFootW build their lists by hand with the same tail, and the two racking additional value
 * kinds use a separate helper that takes a value selector. Each list built here is assigned to its
 * cache key rather than merged, so a second call replaces the earlier list with one built from the
 * current repository state.
 */
using Phx.Components.Logger.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.Dialogs.AttributeOptions;
using Phx.Components.UI.RasterViews.DrawMethods.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Dialogs.Codes;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Dialogs.Techniques;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.PresetModeManager;
using Phx.Components.UI.RasterViews.ViewModels.SharedEventObjects;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// A context menu manager class for context menu items related to control data of cd-area type
    /// (oln-, kw-, technique-, stitches per control-data...).
    /// Includes operations to create and cache control data context menu entries.
    /// </summary>
    public partial class CdAreaContextMenuManager : Phx.Components.Infrastructure.ICleanup
    {
        #region PRIVATE_METHODS

        private void CreateContextMenuKnittingInRacking()
        {
            // The repository view model supplies the editable items, and the helper caches the
            // finished list under the KnittingInRacking key.
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemKnittingInRackingViewModel>(ControlDataKind.KnittingInRacking,
                                                                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKnittingInRackingViewModel.CreateNewEditableItems());
        }

        private void CreateContextMenuKnittingOut()
        {
            // Same pattern as KnittingInRacking, with items from the knitting-out repository.
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemKnittingOutViewModel>(ControlDataKind.KnittingOut,
                                                                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKnittingOutViewModel.CreateNewEditableItems());
        }

        private void CreateContextMenuKnittingSystem()
        {
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemKnittingSystemViewModel>(ControlDataKind.KnittingSystem,
                                                                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKnittingSystemViewModel.CreateNewEditableItems());
        }

        private void CreateContextMenuKwLayer()
        {
            // Same pattern, with items from the KW layer repository.
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemKwLayerViewModel>(ControlDataKind.KwLayer,
                                                                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKwLayerViewModel.CreateNewEditableItems());
        }

        private void CreateContextMenuLockRearrangeRow()
        {
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemLockRearrangeRowViewModel>(ControlDataKind.LockRearrangeRow,
                                                                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataLockRearrangeRowViewModel.CreateNewEditableItems());
        }

        /// <summary>
        /// Builds the MA menu from the module arrangements in the local knitting action folder
        /// instead of from a control data repository.
        /// </summary>
        private void CreateContextMenuMa()
        {
            List<ContextMenuItemBaseViewModel> contextMenuItems = new List<ContextMenuItemBaseViewModel>();

            // OfType skips folder elements that do not implement IModuleArrangementLocalViewModel,
            // so they get no menu entry.
            foreach (var moduleArrangement in DrawingViewViewModelBase.PatternProjectDataViewModel.RepositoryCollectionViewModel
                                                        .KnittingActionLocalFolderModuleArrangementViewModel.Elements.OfType<IModuleArrangementLocalViewModel>())
            {
                // Each arrangement gets its own control data entry from the dependency injection
                // factory, keyed with that arrangement's data key, so entries do not share one
                // control data object.
                IControlDataMaRw controlDataEntry = DependencyInjectionFactory.GetInstance<IControlDataMaRw>();
                controlDataEntry.SetKey(moduleArrangement.ModuleArrangementData.Key);
                contextMenuItems.Add(CreateContextMenuItemsOfKnittingElementBasedRepositoryItems(moduleArrangement, ControlDataKind.MA, controlDataEntry));
            }

            // The separator is added even when the folder holds no arrangements, so an empty
            // folder yields a list that starts with the separator.
            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());

            // The list is passed by ref, so the helper may assign a different list to the
            // variable, and the code below and the cache use whatever it holds afterwards.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.MA, ref contextMenuItems);
            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());
            // The attribute options entry is created with a null argument, starts hidden, and is
            // flagged as specific to this control data kind and row dependent.
            contextMenuItems.Add(new DrawingAttributeCdOptionsViewModel(null)
            {
                ContextMenuItemType = ContextMenuItemType.SpecificCd,
                IsVisible = false,
                IsRowDependent = true
            });

            // The MA enum value is used directly here, while the generic helpers cast from
            // ControlDataKind.
            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.MA] = contextMenuItems;
        }

        private void CreateContextMenuMachineSlow()
        {
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemMachineSlowViewModel>(ControlDataKind.MachineSlow,
                                                                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataMachineSlowViewModel.CreateNewEditableItems());
        }

        private void CreateContextMenuMachineStop()
        {
            // MachineStop is the only kind in this file that passes value accessors, so its
            // entries can read and write the stop time through McStopDeziSec.
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemMachineStopViewModel>(ControlDataKind.MachineStop,
                                                    DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataMachineStopViewModel.CreateNewEditableItems(),
                                                    (vmItem, value) => { ((IControlDataItemMachineStopViewModel)vmItem).McStopDeziSec = double.Parse(value.ToString()); },
                                                    (vmItem) => { return ((IControlDataItemMachineStopViewModel)vmItem).McStopDeziSec; });
        }

        /// <summary>
        /// The kind parameter only chooses the trailing standard entries and the cache key. Each
        /// entry takes its own Kind and ControlData from its repository item.
        /// </summary>
        private void CreateContextMenuOfControlDataRepositoryItems<T>(ControlDataKind kind, IEnumerable<IControlDataRepositoryItem<IControlDataBaseRw>> repositoryItems) where T : IControlDataRepositoryItem<IControlDataBaseRw>
        {
            List<ContextMenuItemBaseViewModel> contextMenuItems = new List<ContextMenuItemBaseViewModel>();

            // One menu entry per repository item, in the order the enumerable yields them. An
            // empty sequence leaves only the separator and the standard entries.
            foreach (var repositoryItem in repositoryItems)
            {
                contextMenuItems.Add(CreateContextMenuItemViewModelOfRepositoryItem(
                                        repositoryItem, repositoryItem.Kind, repositoryItem.ControlData));
            }

            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());

            Add_Transparent_Default_Delete_MenuItems(kind, ref contextMenuItems);

            // The cast converts by underlying numeric value, so this key is correct only while
            // each ControlDataKind value matches the RasterImageControlDataKind member of the same
            // meaning.
            controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)kind] = contextMenuItems;
        }

        /// <summary>
        /// Same steps as the overload above, but the setValue and getValue delegates are handed to
        /// every created entry, so each entry can read and write a value on its repository item.
        /// </summary>
        private void CreateContextMenuOfControlDataRepositoryItems<T>(ControlDataKind kind, IEnumerable<IControlDataRepositoryItem<IControlDataBaseRw>> repositoryItems, Action<IRepositoryBindingBase, object> setValue, Func<IRepositoryBindingBase, object> getValue) where T : IControlDataRepositoryItem<IControlDataBaseRw>
        {
            List<ContextMenuItemBaseViewModel> contextMenuItems = new List<ContextMenuItemBaseViewModel>();
            foreach (var repositoryItem in repositoryItems)
            {
                contextMenuItems.Add(
                    CreateContextMenuItemViewModelOfRepositoryItem(
                        repositoryItem, repositoryItem.Kind, repositoryItem.ControlData, setValue, getValue));
            }

            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());
            Add_Transparent_Default_Delete_MenuItems(kind, ref contextMenuItems);

            controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)kind] = contextMenuItems;
        }

        /// <summary>
        /// PresserFootE gets at most one entry, and whether it appears depends on the machine data
        /// of the pattern collection.
        /// </summary>
        private void CreateContextMenuPresserFootE()
        {
            List<ContextMenuItemBaseViewModel> contextMenuItems = new List<ContextMenuItemBaseViewModel>();
            // A new control data instance from the factory is wrapped into an item view model by
            // the presser foot E repository view model. Both menu commands below capture this one
            // item.
            var dataEntry = DependencyInjectionFactory.GetInstance<IControlDataPresserFootERw>();
            var controlDataPresserFootEItemViewModel = this.DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataPresserFootEViewModel.CreateNewItem(dataEntry);

            // The active command starts drawing with this control data as the global status, and
            // the default command makes the same control data the default.
            var contextMenuItemPresserFootEViewModel = new ContextMenuPresserFootEItemViewModel(controlDataPresserFootEItemViewModel)
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(ControlDataKind.PresserFootE, controlDataPresserFootEItemViewModel.ControlData);
                }),
                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetDefaultControlData(controlDataPresserFootEItemViewModel.ControlData);
                })
            };

            var patternCollectionViewModel = this.DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel;
            // With no pattern collection the entry is always added, see the else branch.
            if (patternCollectionViewModel != null)
            {
                var machineData = patternCollectionViewModel.MachineDataViewModel.MachineData;
                // If the machine data is null, the entry is left out, but the separator and
                // standard entries below are still added.
                if (machineData != null)
                {
                    // The entry is added when the CPU base data equals "EKC" or the machine system
                    // reports IsADF. For example, a machine whose CPU differs and whose IsADF is
                    // false gets a list that begins with the separator.
                    if (machineData.Attrib.BaseData.CPU == "EKC")
                    {
                        contextMenuItems.Add(contextMenuItemPresserFootEViewModel);
                    }
                    else if (machineData.Attrib.System.IsADF)
                    {
                        contextMenuItems.Add(contextMenuItemPresserFootEViewModel);
                    }
                }
            }
            else
            {
                contextMenuItems.Add(contextMenuItemPresserFootEViewModel);
            }

            // The separator and standard entries are added in every branch, so the cache always
            // receives a list for PresserFootE.
            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.PresserFootE, ref contextMenuItems);

            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.PresserFootE] = contextMenuItems;
        }

        private void CreateContextMenuPresserFootS()
        {
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemPresserFootSViewModel>(ControlDataKind.PresserFootS,
                                                    DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataPresserFootSViewModel.CreateNewEditableItems());
        }

        /// <summary>
        /// Unlike PresserFootE, the PresserFootW entry is always added, with no check of the
        /// machine data.
        /// </summary>
        private void CreateContextMenuPresserFootW()
        {
            var dataEntry = DependencyInjectionFactory.GetInstance<IControlDataPresserFootWRw>();
            var controlDataPresserFootWItemViewModel = this.DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataPresserFootWViewModel.CreateNewItem(dataEntry);

            // As for PresserFootE, the active command starts drawing with the captured control
            // data, and the default command sets it as default.
            var contextMenuItemPresserFootWViewModel = new ContextMenuPresserFootWItemViewModel(controlDataPresserFootWItemViewModel)
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(ControlDataKind.PresserFootW, controlDataPresserFootWItemViewModel.ControlData);
                }),
                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetDefaultControlData(controlDataPresserFootWItemViewModel.ControlData);
                })
            };

            // The list starts with the entry and a separator, so the standard entries follow in
            // the same layout as for the other kinds.
            List<ContextMenuItemBaseViewModel> contextMenuItems = new List<ContextMenuItemBaseViewModel>()
            {
                contextMenuItemPresserFootWViewModel,
                new ContextMenuItemSeparatorViewModel()
            };

            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.PresserFootW, ref contextMenuItems);

            // The cache key is written directly, replacing any earlier PresserFootW list.
            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.PresserFootW] = contextMenuItems;
        }

        private void CreateContextMenuRackingAdditionalFrontValue()
        {
            // The front value kind goes through the racking helper, which receives a selector that
            // reads a value from each repository item.
            CreateContextMenuRackingAdditionalValuesOfControlDataRepositoryItems<IControlDataItemRackingAdditionalFrontValueViewModel>(ControlDataKind.RackingAdditionalFrontValue,
                                                        DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataRackingAdditionalFrontValueViewModel
                                                                                                                                        .CreateNewEditableItems(),
                                                        (repositoryItem) =>
                                                        {
                                                            // The selector casts the item to the front value
                                                            // interface and returns its nested Value.Value. An
                                                            // item of another type throws an
                                                            // InvalidCastException.
                                                            return ((IControlDataItemRackingAdditionalFrontValueViewModel)repositoryItem).Value.Value;
                                                        });
        }

        private void CreateContextMenuRackingAdditionalRearValue()
        {
            // Same as the front value method, but with the rear value repository and the rear
            // value interface in the selector.
            CreateContextMenuRackingAdditionalValuesOfControlDataRepositoryItems<IControlDataItemRackingAdditionalRearValueViewModel>(ControlDataKind.RackingAdditionalRearValue,
                                                        DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataRackingAdditionalRearValueViewModel
                                                                                                                                        .CreateNewEditableItems(),
                                                        (repositoryItem) =>
                                                        {
                                                            // The cast to the rear value interface throws an
                                                            // InvalidCastException for items of any other type.
                                                            return ((IControlDataItemRackingAdditionalRearValueViewModel)repositoryItem).Value.Value;
                                                        });
        }

        #endregion
    }
}
