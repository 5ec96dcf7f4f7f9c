/*
 * Builds and caches the context menu for the racking rear value control data kind. It reads the
 * editable racking items from the pattern project, pairs each absolute item with its relative
 * counterpart, and arranges the results into menu entries. Entries include left and right
 * selectors, fixed shift and maximum entries, an optional relative toggle, and unknown,
 * transparent and default entries. Each entry's command hands its control data either to
 * SetGlobalStatusAndStartDrawing or to SetDefaultControlData. The finished list is stored in
 * controlDataKindContextMenuItemsCache under the kind, converted through byte to
 * RasterImageControlDataKind.
 */
#region Using Directives

using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Extensions;
using Phx.Translation;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

#endregion

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        #region Methods

        private void CreateContextMenuRackingRearValue()
        {
            var kind = ControlDataKind.RackingRearValue;
            // ToArray evaluates the editable items once, so the pairing search below and the
            // unknown-item search near the end look through the same instances.
            var controlDataRepositoryRackingRearValue = DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataRackingRearValueViewModel.CreateNewEditableItems().ToArray();
            var menuItems = new List<ContextMenuItemBaseViewModel>();
            // Holds one view model per absolute, non-maximum item; the L and R selectors and the
            // direct entries are all drawn from this list.
            var fromL36ToR36_contextMenuRackingItemViewModels = new List<ContextMenuRackingItemViewModel>();

            // Only items with an absolute relation and no maximum instruction become entries of
            // their own; relative items appear only as partners of these.
            foreach (var rackingRearValueItemViewModel in controlDataRepositoryRackingRearValue.Where(rackingRearValueItemViewModel => rackingRearValueItemViewModel.RackingRelationInstruction == RackingRelation.Absolute &&
                                                                                                                                        rackingRearValueItemViewModel.RackingMaxInstruction == RackingMax.NoInstruction))
            {
                // Pairs the absolute item with the first relative item of the same value, or with
                // null when no relative item has that value.
                fromL36ToR36_contextMenuRackingItemViewModels.Add(CreateContextMenuRackingItemViewModel(kind, rackingRearValueItemViewModel, controlDataRepositoryRackingRearValue.FirstOrDefault(_2 => _2.RackingRelationInstruction == RackingRelation.Relative && _2.Value == rackingRearValueItemViewModel.Value)));
            }

            var moduleStateData = DrawingViewViewModelBase.StateData as IModuleStateData;
            // The option appears when the state data is an IModuleStateData; the line below also
            // admits the color arrangement and module arrangement states.
            var showResetIsRelative = moduleStateData is not null &&
                                      true /* moduleStateData.Module.ModuleType != Data.PatternData.KnittingElements.ModuleTypes.RaringSchemeRing (other version) */ &&
                                      true /* moduleStateData.Module.ModuleType != Data.PatternData.KnittingElements.ModuleTypes.RaringSchemeRingForLowerThread (other version) */ &&
                                      true /* moduleStateData.Module.ModuleType != Data.PatternData.KnittingElements.ModuleTypes.RaringSchemeRingForUpperThread (other version) */ && true /* moduleStateData.Module.ModuleType != Data.PatternData.KnittingElements.ModuleTypes.RaringSchemeSlotRingForUpperThread (other version) */;

            showResetIsRelative |= DrawingViewViewModelBase.StateData is IColorArrangementStateData || DrawingViewViewModelBase.StateData is IModuleArrangementStateData;

            if (showResetIsRelative)
            {
                var optionVmIsRelativ = new ContextMenuSimpleOptionViewModel();
                // The lambda reads menuItems when it runs, not when it is built, so it also
                // reaches the selectors and shift entries added after the option.
                optionVmIsRelativ.AdditionalCommand = new ActionCommand(
                    () =>
                    {
                        // Passes the option's selection to the L and R selectors as
                        // DoWorkRelative.
                        menuItems.OfType<ContextMenuRackingItemSelectionViewModel>().ForEach(d => d.DoWorkRelative = optionVmIsRelativ.IsSelected);

                        menuItems.OfType<DrawingAttributeCdOptionsViewModel>().ForEach(
                            d =>
                            {
                                // The shift entries built below set ChangeValueByIncrementing, so
                                // they pass this check, and their racking control data is switched
                                // between Relative and Absolute to match the option.
                                if (d.DrawingAttribute is IDrawingAttributeCdOptions drawingAttributeCdOptions
                                && drawingAttributeCdOptions.ChangeValueByIncrementing is not null)
                                {
                                    if (drawingAttributeCdOptions.ControlData is IControlDataRackingRearValueRw controlDataRackingRearValueRw)
                                    {
                                        controlDataRackingRearValueRw.SetRackingRelationInstruction(optionVmIsRelativ.IsSelected ? RackingRelation.Relative : RackingRelation.Absolute);
                                    }
                                }
                            });
                    });
                menuItems.Add(optionVmIsRelativ);
            }

            // Starts with the value-0 entry selected (null if no entry has value 0) and offers
            // every entry with value 0 or less, so negative values of any size stay reachable
            // here.
            var rackingL0Item =
                new ContextMenuRackingItemSelectionViewModel(kind, fromL36ToR36_contextMenuRackingItemViewModels.FirstOrDefault(d => ((IControlDataItemRackingRearValueViewModel)d.Repository).Value == 0))
                {
                    Text = "L",
                    GetRackingValues = () => fromL36ToR36_contextMenuRackingItemViewModels.Where(d => ((IControlDataItemRackingRearValueViewModel)d.Repository).Value <= 0)
                };
            // SelectedRackingItem is read when the command runs, so the value chosen in the
            // selector at that time is the one drawn with.
            rackingL0Item.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetGlobalStatusAndStartDrawing(kind, rackingL0Item.SelectedRackingItem.ControlDataRacking);
            });
            // Uses the same current selection, but makes it the default control data instead of
            // starting to draw.
            rackingL0Item.ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetDefaultControlData(rackingL0Item.SelectedRackingItem.ControlDataRacking);
            });
            menuItems.Add(rackingL0Item);

            // Only values from -6 to 6 get their own entry between the two selectors; for example
            // an entry with value 7 is skipped here and is offered only through the R selector.
            fromL36ToR36_contextMenuRackingItemViewModels.Where(d => ((IControlDataItemRackingRearValueViewModel)d.Repository).Value <= 6 && ((IControlDataItemRackingRearValueViewModel)d.Repository).Value >= -6).ForEach(d =>
                {
                    menuItems.Add(d);
                });

            // Mirror of the L selector, also starting at value 0 but offering every entry with
            // value 0 or more.
            var rackingR0Item =
                new ContextMenuRackingItemSelectionViewModel(kind, fromL36ToR36_contextMenuRackingItemViewModels.FirstOrDefault(d => ((IControlDataItemRackingRearValueViewModel)d.Repository).Value == 0))
                {
                    Text = "R",
                    GetRackingValues = () => fromL36ToR36_contextMenuRackingItemViewModels.Where(d => ((IControlDataItemRackingRearValueViewModel)d.Repository).Value >= 0)
                };
            rackingR0Item.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetGlobalStatusAndStartDrawing(kind, rackingR0Item.SelectedRackingItem.ControlDataRacking);
            });
            rackingR0Item.ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetDefaultControlData(rackingR0Item.SelectedRackingItem.ControlDataRacking);
            });
            menuItems.Add(rackingR0Item);

            menuItems.Add(new ContextMenuItemSeparatorViewModel());

            // Each shift entry gets new control data from the container with value 0 and an
            // absolute relation; the relative toggle above may later change that relation.
            var leftAbsoluteItemShiftLeftData = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
            var closerRackingItemShiftLeft = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdOptions>();
            leftAbsoluteItemShiftLeftData.SetRackingRelationInstruction(RackingRelation.Absolute);
            leftAbsoluteItemShiftLeftData.SetValue(0);
            closerRackingItemShiftLeft.ControlData = leftAbsoluteItemShiftLeftData;
            // False here and true for the right entry is the only setting that separates the two
            // shift entries apart from their text, indicator and translation key.
            closerRackingItemShiftLeft.ChangeValueByIncrementing = false;
            var closerRackingItemShiftLeftContextMenuItemViewModel = new DrawingAttributeCdOptionsViewModel(closerRackingItemShiftLeft)
            {
                DisplayText = TranslationManager.Translation["SymbolView_MenuItem_CdNextLeftRackingValue"].ToString(),
                IndicatorText = "<+1",
                IndicatorColor = Color.FromRgb(111, 211, 255),
                ContextMenuItemType = ContextMenuItemType.SpecificCd
            };

            // Draws with the whole drawing attribute, not only its control data, so
            // ChangeValueByIncrementing travels with it.
            closerRackingItemShiftLeftContextMenuItemViewModel.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftLeftContextMenuItemViewModel.DrawingAttribute);
            });

            menuItems.Add(closerRackingItemShiftLeftContextMenuItemViewModel);

            // Same construction as the left shift entry, with ChangeValueByIncrementing set to
            // true.
            var rightAbsoluteItemShiftRightData = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
            var closerRackingItemShiftRight = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdOptions>();
            rightAbsoluteItemShiftRightData.SetRackingRelationInstruction(RackingRelation.Absolute);
            rightAbsoluteItemShiftRightData.SetValue(0);
            closerRackingItemShiftRight.ControlData = rightAbsoluteItemShiftRightData;
            closerRackingItemShiftRight.ChangeValueByIncrementing = true;
            var closerRackingItemShiftRightContextMenuItemViewModel = new DrawingAttributeCdOptionsViewModel(closerRackingItemShiftRight)
            {
                DisplayText = TranslationManager.Translation["SymbolView_MenuItem_CdNextRightRackingValue"].ToString(),
                IndicatorText = "+1>",
                IndicatorColor = Color.FromRgb(111, 211, 255),
                ContextMenuItemType = ContextMenuItemType.SpecificCd
            };

            closerRackingItemShiftRightContextMenuItemViewModel.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftRightContextMenuItemViewModel.DrawingAttribute);
            });

            menuItems.Add(closerRackingItemShiftRightContextMenuItemViewModel);

            if (DrawingViewViewModelBase.StateData is IModuleStateData
                or IColorArrangementStateData
                or IModuleArrangementStateData)
            {
                menuItems.Add(new ContextMenuItemSeparatorViewModel());

                // Left and right maximum entries keep value 0 and differ only by RackingMax,
                // LMax for left and RMax for right. They are offered only in module, color
                // arrangement and module arrangement states.
                var controlDataRackingLeftMaxData = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
                // No relation instruction is set here, unlike the shift entries; only the value
                // and the maximum instruction are set.
                controlDataRackingLeftMaxData.SetValue(0);
                controlDataRackingLeftMaxData.SetRackingMaxInstruction(RackingMax.LMax);
                // Unlike the shift entries, the control data is passed to the view model directly
                // instead of through an IDrawingAttributeCdOptions instance.
                var rephrase = new DrawingAttributeCdOptionsViewModel(controlDataRackingLeftMaxData)
                {
                    DisplayText = TranslationManager.Translation["LeftMaxControlDataRackingContext"].ToString(),
                    IndicatorText = "L<<",
                    IndicatorColor = Colors.WhiteSmoke,
                    ContextMenuItemType = ContextMenuItemType.SpecificCd
                };
                // Refers to the same view model as rephrase; the command reads DrawingAttribute
                // from it when it runs.
                var closerRackingItemLeftMax = rephrase;
                rephrase.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(kind, closerRackingItemLeftMax.DrawingAttribute);
                });
                menuItems.Add(rephrase);

                // Right counterpart of the left maximum entry, set to RMax.
                var controlDataRackingRightMaxData = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
                controlDataRackingRightMaxData.SetValue(0);
                controlDataRackingRightMaxData.SetRackingMaxInstruction(RackingMax.RMax);
                var rephrase1 = new DrawingAttributeCdOptionsViewModel(controlDataRackingRightMaxData)
                {
                    DisplayText = TranslationManager.Translation["RightMaxControlDataRackingContext"].ToString(),
                    IndicatorText = ">>R",
                    IndicatorColor = Colors.WhiteSmoke,
                    ContextMenuItemType = ContextMenuItemType.SpecificCd
                };
                var closerRackingItemRightMax = rephrase1;
                rephrase1.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(kind, closerRackingItemRightMax.DrawingAttribute);
                });
                menuItems.Add(rephrase1);
            }

            // An item flagged IsUnknown gets its own entry, built with no relative partner and set
            // apart by a separator on each side.
            var unknownWindingItemVm = controlDataRepositoryRackingRearValue.FirstOrDefault(d => d.IsUnknown);
            if (unknownWindingItemVm is not null)
            {
                menuItems.Add(new ContextMenuItemSeparatorViewModel());
                var unknownWindingItemContextMenuItemViewModel = CreateContextMenuRackingItemViewModel(kind, unknownWindingItemVm, null);
                menuItems.Add(unknownWindingItemContextMenuItemViewModel);
                menuItems.Add(new ContextMenuItemSeparatorViewModel());
            }

            // Added under a leading separator only when a transparent entry exists for this kind.
            var transparentItem = GetTransparentItemOf(kind);
            if (transparentItem is not null)
            {
                menuItems.Add(new ContextMenuItemSeparatorViewModel());
                menuItems.Add(transparentItem);
            }

            // The default entry comes last and is added without a null check.
            var defaultItem = GetDefaultItemOf(kind);

            menuItems.Add(defaultItem);

            // 2013-07-22: accelerate CD context menu
            controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)kind] = menuItems;
        }

        #endregion
    }
}
