/*
 * Lets the plating colour table pick a colour from a row into the shared global drawing status,
 * builds the table's commands, and sets up the sorted YPI list. PickColor7 and PickColor8 do the
 * same work for slots 7 and 8. After GlobalStatusHelper.CanPickColor allows the pick, they mark
 * the table-specific attribute as PlatingColorYpi and push the slot colour. They then add either
 * the slot's YPI item or an additive derived from its weft yarn flags. PickPlatingColor pushes
 * only the row colour. InitYpiCollection keeps ypiItems fed from the project YPI table and exposes
 * it, with an empty default entry, through a live-sorted view.
 */
#region using
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.IService.Loader.SamplingConfig;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.MetroGrid;
using Phx.Components.UI.VmControls.Basics.ImportExport;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.NewColorSelection.NormalMCsg;
using Phx.Components.UI.VmControls.Common.TableControlBases;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base.Table.TableViewModels;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RepeatColor;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnAssportment;
#endregion
namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
    /// <summary>
    /// Binding view model for <see cref="TablePlatingColorControl"/>
    /// </summary>
    public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
    {
        #region private methods

        #region colorPicker

        /// <summary>
        /// Reads only the slot-7 members of the row item. A non-empty Ypi7Key wins over
        /// WeftYarnFlags7, and when both are empty only the colour is set. A Dv flag records an
        /// ExceptionWeave additive and returns. Every other non-empty flag becomes a
        /// PlatingColorYpi additive taken from the matching control data item.
        /// </summary>
        private void PickColor7(PickUpType pickUpType, object obj)
        {
            // When the pick is refused, the global status is left untouched.
            if (!GlobalStatusHelper.CanPickColor(pickUpType))
            {
                return;
            }

            // obj is the command parameter; null or any other type makes the method a no-op.
            var wrapperViewModel = obj as TableItemPlatingColorWrapperViewModel;
            if (wrapperViewModel is not null)
            {
                if (wrapperViewModel.ItemViewModel.Color7ViewModel != null)
                {
                    // Set whenever the slot has a colour, even when neither a YPI nor weft flags
                    // follow.
                    GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                        TableSpecificDrawingAttribute.PlatingColorYpi;
                    GlobalStatusHelper.SetColorToGlobalStatus(wrapperViewModel.ItemViewModel.Color7ViewModel.DataItem);
                    // Only the Key fields are compared, so a slot whose key equals Key16.Empty
                    // counts as having no YPI, and its weft flags are checked instead.
                    if (wrapperViewModel.ItemViewModel.Ypi7Key.Key != Key16.Empty.Key)
                    {
                        GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(wrapperViewModel.ItemViewModel.Ypi7ViewModel.DataItem, DrawingAttributeKind.PlatingColorYpi);
                    }
                    else if (wrapperViewModel.ItemViewModel.WeftYarnFlags7 != WeftYarnFlags.Empty)
                    {
                        // A fresh set of editable control data items is created on every pick and
                        // searched by YpiInstructionKind; First throws InvalidOperationException
                        // if no item has the wanted kind.
                        IEnumerable<IControlDataItemYpiAdditionalViewModel> ctItems =
                            PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
                        IControlDataItemYpiAdditionalViewModel ctItem;
                        // Flag to instruction mapping, for example Wk gives WHR, Ha gives HA, Ho
                        // gives HO and Hco gives HCO.
                        if (wrapperViewModel.ItemViewModel.WeftYarnFlags7 == WeftYarnFlags.Wk)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.WHR);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags7 == WeftYarnFlags.Ha)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.HA);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags7 == WeftYarnFlags.Ho)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.HO);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags7 == WeftYarnFlags.Hco)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.HCO);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags7 == WeftYarnFlags.Dv)
                        {
                            // Dv adds the flag value itself under ExceptionWeave and returns
                            // before any PlatingColorYpi additive is added, so the created items
                            // go unused.
                            GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.ExceptionWeave, wrapperViewModel.ItemViewModel.WeftYarnFlags7);
                            return;
                        }
                        else
                        {
                            // Any non-empty flag not matched above falls back to the EWF item.
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.EWF);
                        }

                        // Only the ControlData of the chosen item is stored, not the view model.
                        GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.PlatingColorYpi, ctItem.ControlData);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as PickColor7 but on Color8ViewModel, Ypi8Key, Ypi8ViewModel and
        /// WeftYarnFlags8; a change to the flag mapping has to be made in both methods to keep
        /// slots 7 and 8 consistent.
        /// </summary>
        private void PickColor8(PickUpType pickUpType, object obj)
        {
            if (!GlobalStatusHelper.CanPickColor(pickUpType))
            {
                return;
            }

            var wrapperViewModel = obj as TableItemPlatingColorWrapperViewModel;
            if (wrapperViewModel is not null)
            {
                if (wrapperViewModel.ItemViewModel.Color8ViewModel != null)
                {
                    GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                        TableSpecificDrawingAttribute.PlatingColorYpi;
                    GlobalStatusHelper.SetColorToGlobalStatus(wrapperViewModel.ItemViewModel.Color8ViewModel.DataItem);
                    // A YPI assigned to slot 8 takes priority, and WeftYarnFlags8 is then not
                    // read.
                    if (wrapperViewModel.ItemViewModel.Ypi8Key.Key != Key16.Empty.Key)
                    {
                        GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(wrapperViewModel.ItemViewModel.Ypi8ViewModel.DataItem, DrawingAttributeKind.PlatingColorYpi);
                    }
                    else if (wrapperViewModel.ItemViewModel.WeftYarnFlags8 != WeftYarnFlags.Empty)
                    {
                        IEnumerable<IControlDataItemYpiAdditionalViewModel> ctItems =
                            PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
                        IControlDataItemYpiAdditionalViewModel ctItem;
                        if (wrapperViewModel.ItemViewModel.WeftYarnFlags8 == WeftYarnFlags.Wk)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.WHR);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags8 == WeftYarnFlags.Ha)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.HA);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags8 == WeftYarnFlags.Ho)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.HO);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags8 == WeftYarnFlags.Hco)
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.HCO);
                        }
                        else if (wrapperViewModel.ItemViewModel.WeftYarnFlags8 == WeftYarnFlags.Dv)
                        {
                            // As for slot 7, Dv ends the pick without a PlatingColorYpi additive.
                            GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.ExceptionWeave, wrapperViewModel.ItemViewModel.WeftYarnFlags8);
                            return;
                        }
                        else
                        {
                            ctItem = ctItems.First(x => x.YpiInstructionKind == YpiInstructionKind.EWF);
                        }

                        GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.PlatingColorYpi, ctItem.ControlData);
                    }
                }
            }
        }

        /// <summary>
        /// Picks only the row's plating colour and sets no yarn instruction.
        /// </summary>
        private void PickPlatingColor(PickUpType pickUpType, object obj)
        {
            if (!GlobalStatusHelper.CanPickColor(pickUpType))
            {
                return;
            }

            // The pattern match both type-checks and binds the parameter; anything else leaves the
            // global status unchanged.
            if (obj is TableItemPlatingColorWrapperViewModel wrapperViewModel)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.PlatingColorYpi;
                // Uses the row's TableItemColorViewModel rather than a numbered slot.
                GlobalStatusHelper.SetColorToGlobalStatus(wrapperViewModel.ItemViewModel.TableItemColorViewModel.DataItem);
            }
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Creates every command instance the view binds to; the handlers live in other parts of
        /// this partial class.
        /// </summary>
        private void InitCommands()
        {
            this.AddItemCommand = new ActionCommand(this.OnAddItemCommandExecute);
            this.AddMultipleItemsCommand = new ActionCommand(this.OnAddMultipleItemsCommandExecute);
            // The parameter is an IEnumerable of items, and enablement is decided by
            // OnRemoveItemCommandCanExecute.
            this.RemoveItemCommand = new ActionRibbonCommand<IEnumerable>(this.OnRemoveItemCommandExecute, OnRemoveItemCommandCanExecute)
            {
                LabelTranslationKey = nameof(LabelProvider.RemoveTableControlContextMenu),
                KeyTipAccessTextKey = nameof(LabelProvider.DeleteInputGesture),
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PhxEntityDelete, typeof(IHotkeyConfigurationTableControlBase))
            };
            this.RemoveContentCommand = new ActionRibbonCommand<IEnumerable>(this.OnRemoveContentCommandExecute)
            {
                LabelTranslationKey = nameof(LabelProvider.RemoveContentTableControlContextMenu),
            };
            // Shares the delete hotkey with RemoveItemCommand, both taken from the
            // IHotkeyConfigurationTableControlBase configuration.
            this.RemoveCellContentCommand = new ActionRibbonCommand(this.OnRemoveCellContentCommandExecute)
            {
                LabelTranslationKey = nameof(LabelProvider.RemoveContentTableControlContextMenu),
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PhxEntityDelete, typeof(IHotkeyConfigurationTableControlBase))
            };
            // The only command here whose label is specific to plating colours; enablement comes
            // from OnRemoveContentAllUnusedItemsCommandCanExecute.
            this.RemoveContentAllUnusedItemsCommand = new ActionRibbonCommand(this.OnRemoveContentAllUnusedItemsCommandExecute, this.OnRemoveContentAllUnusedItemsCommandCanExecute)
            {
                LabelTranslationKey = nameof(LabelProvider.TablePlatingColor_ClearUnusedPlatingColors),
            };
            // The parameter pairs the chosen YPI view model with an Int32.
            this.AssignYpiCommand = new ActionCommand<Tuple<ITableItemYpiViewModel, Int32>>(this.OnAssignYpiCommandExecute);
            // DeleteYpiAllocationCommand takes just the Int32.
            DeleteYpiAllocationCommand = new ActionCommand<Int32>(this.OnDeleteYpiAllocationCommandExecute);
            ShowYpiTableCommand = new ActionRibbonCommand(this.OnShowYpiTableCommandExecute)
            {
                LabelTranslationKey = nameof(LabelProvider.Table_PlatingColor_ShowYpiTable),
            };
            // Built like AssignYpiCommand, but pairs a weft yarn flags item with the Int32.
            this.AssignWeftYarnCommand = new ActionCommand<Tuple<IWeftYarnFlagsItemViewModel, Int32>>(this.OnAssignWeftYarnCommandExecute);
        }



        /// <summary>
        /// Assigned once in InitCommands; the private setter keeps other classes from replacing it.
        /// </summary>
        public ActionRibbonCommand ShowYpiTableCommand{ get; private set; }

        /// <summary>
        /// Resolves the application service from the dependency injection factory and asks its tool
        /// window manager to show the YPI window. It then closes all eight slot dropdowns of
        /// currentColorSelectionItem and the colour selection dropdown. currentColorSelectionItem
        /// must be set before this runs, or the first assignment throws a NullReferenceException.
        /// </summary>
        private void OnShowYpiTableCommandExecute()
        {
            IApplicationService iApplicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            iApplicationService.ToolWindowManagerService.ShowYpi();

            this.currentColorSelectionItem.IsSlot1DropDownOpen = false;
            this.currentColorSelectionItem.IsSlot2DropDownOpen = false;
            this.currentColorSelectionItem.IsSlot3DropDownOpen = false;
            this.currentColorSelectionItem.IsSlot4DropDownOpen = false;
            this.currentColorSelectionItem.IsSlot5DropDownOpen = false;
            this.currentColorSelectionItem.IsSlot6DropDownOpen = false;
            this.currentColorSelectionItem.IsSlot7DropDownOpen = false;
            this.currentColorSelectionItem.IsSlot8DropDownOpen = false;
            this.ColorSelectionViewModel.IsDropDownOpen = false;
        }

        #endregion

        #region YPI collection

        /// <summary>
        /// The order matters. The handler is subscribed first, so later changes are tracked. It is
        /// then called by hand so that items already present are processed. The empty default entry
        /// and the sorted view are set up after that.
        /// </summary>
        private void InitYpiCollection()
        {
            // The null-forgiving operator assumes the YPI table's Items collection exists at this
            // point.
            PatternProjectDataViewModel.TableYpiViewModel.Items!.AddCollectionChanged(this.OnTableYpiItemsChanged);
            // A synthetic Add event with a null sender carries the whole current Items list, so
            // existing entries go through the same path as newly added ones.
            OnTableYpiItemsChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, PatternProjectDataViewModel.TableYpiViewModel.Items));

            // The default entry stands for no YPI: its key is Key16.Empty, matching the empty-key
            // checks in the pick methods, and its SortIndex is 0.
            DefaultTableItemYpiViewModel defaultItem = new DefaultTableItemYpiViewModel() { Key = Key16.Empty, SortIndex = 0 };
            this.ypiItems.Add(defaultItem);
            // YpiComperer decides the order of ypiItems in the view; the underlying list is not
            // reordered.
            YpiCollection = new ListCollectionView(this.ypiItems)
            {
                CustomSort = new YpiComperer()
            };
            // Live sorting is enabled only where the view supports it. Otherwise a later SortIndex
            // change does not move an item until the view is refreshed.
            if (YpiCollection.CanChangeLiveSorting)
            {
                // Property.NameOf turns the lambda into the property name, here SortIndex, so the
                // view re-sorts when that property changes on any item.
                YpiCollection.LiveSortingProperties.Add(Property.NameOf(() => defaultItem.SortIndex));
                YpiCollection.IsLiveSorting = true;
            }
        }

        #endregion
        #endregion
    }
}
