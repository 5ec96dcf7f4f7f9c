/*
 * Builds the right-click menu item lists for each control-data kind of a raster drawing view,
 * stores them in controlDataKindContextMenuItemsCache, and wires their commands. Each
 * CreateContextMenu method gets editable items from the matching control-data view model of the
 * pattern project, wraps them as menu entries, adds separators and the shared
 * transparent/default/delete entries, and stores the finished list under the raster kind. Item
 * commands go to one of two targets. SetGlobalStatusAndStartDrawing registers the chosen data as a
 * drawing attribute and then reads the active CD area drawing tool. SetDefaultControlData stores
 * the data as default inside one transaction unit and also sets the opposite hold-down for
 * hold-down kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.TranslationMemory;
using Phx.Translation;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.ValueTypeConverter;
using Phx.Components.UI.Dialogs.Pattern.SystemDirectionBasedCarriageDirection;
using Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.PatternProject;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.FeedKnotLoopFixation;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.StretchCompensation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        #region ** public section **

        /// <summary>
        /// Builds a racking menu item whose two commands capture the item itself, so
        /// ControlDataRacking is read when a command runs, not when the item is built;
        /// repositoryItemForDoWorkRelativ is passed through unchanged and defaults to null.
        /// </summary>
        internal ContextMenuRackingItemViewModel CreateContextMenuRackingItemViewModel(
            ControlDataKind controlDataKind, 
            IRepositoryItem repositoryItem, 
            IRepositoryItem repositoryItemForDoWorkRelativ = null)
        {
            var rackingVmItem = new ContextMenuRackingItemViewModel(controlDataKind, repositoryItem, repositoryItemForDoWorkRelativ);

            rackingVmItem.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetGlobalStatusAndStartDrawing(controlDataKind, rackingVmItem.ControlDataRacking);

            });

            rackingVmItem.ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetDefaultControlData(rackingVmItem.ControlDataRacking);

            });


            return rackingVmItem;
        }


        #endregion

        #region * internal section *


        #endregion
        
        /// <summary>
        /// Both DefaultControlData.Set calls happen between creating the transaction unit and
        /// Close, so they fall inside one unit tied to the view's transaction group id.
        /// </summary>
        internal void SetDefaultControlData(IControlDataBaseRw controlData)
        {
            // Sets the actual cd area data also as default control data.
            var transactionUnit = new TransactionUnit(
                TransactionId.SetDefaultControlDataWithoutBorderExceed,
                true,
                this.DrawingViewViewModelBase.TransactionGroupId);

            var kind = controlData.Kind;
            switch (kind)
            {
                case ControlDataKind.HoldDownFront:
                case ControlDataKind.HoldDownRear:
                    {
                        // For hold-down front or rear, the data from GetOppositeHoldDown (called
                        // with -1 and true) becomes default first; when it returns null, only the
                        // given data is set below.
                        var oppositeHoldDownControlData = GetOppositeHoldDown((IControlDataBase)controlData, -1, true);
                        if (oppositeHoldDownControlData != null)
                        {
                            this.DrawingViewViewModelBase.StateData.DefaultControlData.Set(oppositeHoldDownControlData);    
                        }
                    }

                    // Other kinds skip the pairing and go straight to setting their own data.
                    break;
            }


            // Runs for every kind and after any opposite hold-down, so the given data is always
            // the last one set.
            this.DrawingViewViewModelBase.StateData.DefaultControlData.Set(controlData);
            // Ends the unit opened at the top; an exception in either Set would skip this call.
            transactionUnit.Close();
        }

        internal void SetGlobalStatusAndStartDrawing(ControlDataKind kind, object controlData)
        {
            // The ControlDataKind is mapped to its drawing attribute kind, and controlData is
            // added under it before the drawing tool is touched.
            GlobalStatus.DrawingAttributes.Add(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind), controlData);
            StartCdAreaDrawingTool();


        }

        internal void StartCdAreaDrawingTool()
        {
            // When no CD area tool is active, the null-conditional yields null and nothing further
            // happens; the WorkingMode value read is discarded.
            var drawingTool = DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea;
            _ = drawingTool?.WorkingMode;
        }

        void CreateContextMenuCa()
        {
            var itemsOfZC = new List<ContextMenuItemBaseViewModel>();

            // OfType skips any folder element that is not a local color arrangement view model, so
            // the menu holds one entry per local arrangement, in folder order.
            foreach (var item in DrawingViewViewModelBase.PatternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionLocalFolderColorArrangementViewModel.Elements.OfType<IColorArrangementLocalViewModel>())
            {
                // A CA control data object is resolved for each element and keyed with that
                // arrangement's key, so each entry carries its own arrangement.
                var repositoryItem = DependencyInjectionFactory.GetInstance<IControlDataCARw>();
                repositoryItem.SetKey(item.ColorArrangementData.Key);
                var concreteRepositoryViewModel = CreateContextMenuItemsOfKnittingElementBasedRepositoryItems(item, ControlDataKind.CA, repositoryItem);
                itemsOfZC.Add(concreteRepositoryViewModel);
            }
            // add separator
            itemsOfZC.Add(new ContextMenuItemSeparatorViewModel());

            // The shared helper appends the transparent, default and delete entries for CA to the
            // list passed by ref.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.CA, ref itemsOfZC);

            // add separator
            itemsOfZC.Add(new ContextMenuItemSeparatorViewModel());
            
            // add CdOptions
            itemsOfZC.Add(new DrawingAttributeCdOptionsViewModel(null)
            {
                ContextMenuItemType = ContextMenuItemType.SpecificCd,
                IsVisible = false,
                IsRowDependent = true
            });

            // The first CdOptions entry (SpecificCd) is hidden and row-dependent; this one and the
            // next, which update sub-colors, are visible and do not depend on the row.
            itemsOfZC.Add(new DrawingAttributeCdOptionsViewModel(null)
            {
                ContextMenuItemType = ContextMenuItemType.UpdateSubColorsInCaForThisPattern,
                AdditionalCommandIconResource = "Refresh16_White",
                IsVisible = true,
                IsRowDependent = false
            });

            itemsOfZC.Add(new DrawingAttributeCdOptionsViewModel(null)
            {
                ContextMenuItemType = ContextMenuItemType.UpdateSubColorsInCaAndReplaceInProject,
                IsVisible = true,
                IsRowDependent = false
            });

            switch (DrawingViewViewModelBase.PatternProjectDataViewModel.ProjectKind)
            {
                // case Data.PatternData.PatternProject.PatternProjectKind.Dalranix: (other version)
                // case Data.PatternData.PatternProject.PatternProjectKind.Impression: (other version)
                    // itemsOfZC.Add(new DrawingAttributeCdOptionsViewModel(null)
                    // {
                        // ContextMenuItemType = ContextMenuItemType.ShowCaAssignmentDialog,
                        // IsVisible = true,
                        // IsRowDependent = false
                    // });
                    // break;
            }

            // Replaces any list cached earlier for CA, so calling this again rebuilds the menu
            // from the current folder contents.
            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.CA] = itemsOfZC;
        }

        void CreateContextMenuCarriageDirection()
        {
            var kind = ControlDataKind.CarriageDirection;
            var itemsOfCD = new List<ContextMenuItemBaseViewModel>();

            foreach (var item in DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCarriageDirectionViewModel.CreateNewEditableItems())
            {
                // Each entry takes the kind and control data of its own editable item rather than
                // the local kind variable.
                itemsOfCD.Add(CreateContextMenuItemViewModelOfRepositoryItem(item, item.Kind, item.ControlData));
            }

            // add separator
            itemsOfCD.Add(new ContextMenuItemSeparatorViewModel());

            // Between the two separators, the usual transparent, default and delete entries for
            // carriage direction are added.
            Add_Transparent_Default_Delete_MenuItems(kind, ref itemsOfCD);

            // add separator
            itemsOfCD.Add(new ContextMenuItemSeparatorViewModel());

            // A plain command entry with translated text that opens the carriage direction
            // determination dialog instead of choosing control data.
            var menuItem = new ContextMenuItemStandardViewModel
            {
                DisplayText = TranslationManager.Translation[TranslationIds.SymbolView_ContextMenu_CarriageSpeed_OpenDialogCarriageDirectionIdentification_Command].ToString(),
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(ContextMenuOpenCarriageDirectionDeterminationDialogCommandExecute)
            };

            itemsOfCD.Add(menuItem);

            // The cast converts by numeric value, so the cache key relies on CarriageDirection
            // having the same value in RasterImageControlDataKind as in ControlDataKind.
            controlDataKindContextMenuItemsCache[(RasterImageControlDataKind) kind] = itemsOfCD;
        }

        void ContextMenuOpenCarriageDirectionDeterminationDialogCommandExecute()
        {
            // The application service is resolved on each click, and the dialog is opened
            // non-modally with the application's main window passed as its owner.
            DependencyInjectionFactory.GetInstance<IApplicationService>().DialogContainerService.SystemDirectionBasedCarriageDirectionDialogService.OpenDialog().DoNonModal(Application.Current.MainWindow, true);
        }


        void CreateContextMenuCheckAreaYcOffset()
        {
            var itemsOfCA = new List<ContextMenuItemBaseViewModel>();

            var viewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCheckAreaYcOffsetViewModel;
            // Each editable item gets the same two commands as the racking items: start drawing
            // with its data, or set its data as default.
            foreach (var itemViewModel in viewModel.CreateNewEditableItems())
            {
                itemsOfCA.Add(new ContextMenuRepositoryItemViewModel(itemViewModel.Kind, itemViewModel)
                {
                    ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                    {
                        SetGlobalStatusAndStartDrawing(itemViewModel.Kind, itemViewModel.ControlData);
                    }),
                    ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                    {
                        SetDefaultControlData(itemViewModel.ControlData);
                    }),
                    ContextMenuItemScope = false /* itemViewModel.Values.First().CheckAreaYcOffsetKind == IControlDataEnums.CheckAreaYcOffsetKind.Default (other version) */
                        ? ContextMenuItemScope.ForDefaultOnly
                        : ContextMenuItemScope.DontCare
                });                
            }

            // This separator, and the default item built below, are marked ForDefaultOnly, so
            // their scope differs from the editable entries above.
            itemsOfCA.Add(new ContextMenuItemSeparatorViewModel
            {
                ContextMenuItemScope = ContextMenuItemScope.ForDefaultOnly
            });

            var defaultItemCheckAreaYcOffsetData = DependencyInjectionFactory.GetInstance<IControlDataCheckAreaYcOffsetRw>();

            // One CheckAreaYcOffsetData with offsetNeedles 0 is added for every value of
            // CheckAreaYcOffsetKind; with four enum values the default data would hold four
            // zero-offset entries.
            foreach (IControlDataEnums.CheckAreaYcOffsetKind checkAreaYcOffsetKind in Enum.GetValues(typeof(IControlDataEnums.CheckAreaYcOffsetKind)))
            {
                if (false /* checkAreaYcOffsetKind == IControlDataEnums.CheckAreaYcOffsetKind.Default (other version) */)
                    continue;

                defaultItemCheckAreaYcOffsetData.Add(new CheckAreaYcOffsetData(checkAreaYcOffsetKind, offsetNeedles: 0));
            }
       
            // The zero-offset data is wrapped by the view model's CreateNewItem so it can be shown
            // and drawn like the editable items.
            var itemVm = viewModel.CreateNewItem(defaultItemCheckAreaYcOffsetData);
            itemsOfCA.Add(new ContextMenuRepositoryItemViewModel(itemVm.Kind, itemVm)
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(itemVm.Kind, itemVm.ControlData);
                }),
                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetDefaultControlData(itemVm.ControlData);

                }),
                ContextMenuItemScope = ContextMenuItemScope.ForDefaultOnly
            });

            itemsOfCA.Add(new ContextMenuItemSeparatorViewModel());

            // The transparent, default and delete entries come last here, after a plain separator.
            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.CheckAreaYcOffset, ref itemsOfCA);


            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.CheckAreaYcOffset] = itemsOfCA;
        }

        void CreateContextMenuCollectionChamberMonitoring()
        {
            // Collection chamber monitoring needs no value callbacks or separators of its own, so
            // the generic helper builds and caches its menu.
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemCollectionChamberMonitoringViewModel>(
                ControlDataKind.CollectionChamberMonitoring,
                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCollectionChamberMonitoringViewModel.CreateNewEditableItems());
        }

        void CreateContextMenuCollectionClamp()
        {
            var itemsOfDc = new List<ContextMenuItemBaseViewModel>();

            foreach (var item in DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCollectionClampViewModel.CreateNewEditableItems())
            {
                // Writes a value chosen on the item's button back to the clamp view model;
                // ushort.Parse throws for text that is not a whole number in 0..65535.
                void OnRepositoryItemButtonElementPreviewMouseUp(IRepositoryBindingBase vmItem, object value)
                {
                    ((IControlDataItemCollectionClampViewModel) vmItem).Value = ushort.Parse(value.ToString());
                }

                // Reads the current clamp value back so the menu item can show it.
                object OnGetBackToViewModel(IRepositoryBindingBase vmItem) => ((IControlDataItemCollectionClampViewModel)vmItem).Value;

                var contextMenuItemViewModel = CreateContextMenuItemViewModelOfRepositoryItem(item, item.Kind, item.ControlData, OnRepositoryItemButtonElementPreviewMouseUp, OnGetBackToViewModel);

                // Each item's allowed range is copied from its view model.
                contextMenuItemViewModel.MinimumValue = item.ValueRangeMinimum;
                contextMenuItemViewModel.MaximumValue = item.ValueRangeMaximum;

                itemsOfDc.Add(contextMenuItemViewModel);
            }

            // add separator
            itemsOfDc.Insert(4, new ContextMenuItemSeparatorViewModel());
            // With a separator already at index 4, index 9 lands after the eighth clamp item,
            // giving groups 0–3, 4–7 and the rest. Both inserts need at least eight clamp items,
            // or Insert throws ArgumentOutOfRangeException.
            itemsOfDc.Insert(9, new ContextMenuItemSeparatorViewModel());

            // add separator
            itemsOfDc.Add(new ContextMenuItemSeparatorViewModel());

            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.CollectionClamp, ref itemsOfDc);

            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.CollectionClamp] = itemsOfDc;
        }

        void CreateContextMenuComb()
        {
            // Stores the chosen value as the comb TopPosition; sbyte.Parse accepts only -128..127
            // and throws for other text.
            void OnRepositoryItemButtonElementPreviewMouseUp(IRepositoryBindingBase vmItem, object value)
            {
                ((IControlDataItemCombViewModel)vmItem).TopPosition = sbyte.Parse(value.ToString());
            }

            // Returns TopPosition so the menu can show the current comb position.
            object OnGetBackToViewModel(IRepositoryBindingBase vmItem)
            {
                return ((IControlDataItemCombViewModel)vmItem).TopPosition;
            }

            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemCombViewModel>(
                ControlDataKind.Comb, 
                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCombViewModel.CreateNewEditableItems(), 
                OnRepositoryItemButtonElementPreviewMouseUp, 
                OnGetBackToViewModel);
        }

        /// <summary>
        /// Chooses front or rear by exact interface type; any other T builds and caches nothing.
        /// </summary>
        void CreateContextMenuHoldDown<T>() where T : IControlDataBaseRw
        {
            if (typeof(T) == typeof(IControlDataHoldDownFrontRw))
            {
                CreateContextMenuOfControlDataRepositoryItems<IControlDataItemHoldDownFrontViewModel>(ControlDataKind.HoldDownFront, DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataHoldDownFrontViewModel.CreateNewEditableItems());
                // Returns early so the rear check below is not evaluated once the front menu is
                // built.
                return;
            }

            if (typeof(T) == typeof(IControlDataHoldDownRearRw))
            {
                CreateContextMenuOfControlDataRepositoryItems<IControlDataItemHoldDownRearViewModel>(ControlDataKind.HoldDownRear, DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataHoldDownRearViewModel.CreateNewEditableItems());
            }
        }

        void CreateContextMenuIntarsiaBinding()
        {
            // Intarsia binding uses the generic helper with default callbacks, like collection
            // chamber monitoring and hold-down.
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemIntarsiaBindingViewModel>(
                ControlDataKind.IntarsiaBinding,
                DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataIntarsiaBindingViewModel.CreateNewEditableItems());
        }
    }
}
