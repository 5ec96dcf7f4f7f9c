/*
 * Copies a search-or-replace choice from a source category and item into a target constraint by
 * switching on the category's DrawingAttribute. In most cases it looks up the entry in the
 * category's Items that has the same interface and an equal ControlData, Key or wrapped view
 * model. It may copy editable parameters from the source onto that entry, then makes the entry the
 * constraint's SelectedItem. After the switch, default, unknown and remove placeholder sources
 * replace whatever selection was made. The invert flag is stored last.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Static and stateless: every effect lands on targetConstraint or on entries of
        /// sourceCategory.Items. If sourceItem does not have the type a case expects, that case
        /// changes nothing. Cases that look up with First throw InvalidOperationException when no
        /// matching entry exists. Cases that use FirstOrDefault with a null check keep the previous
        /// selection instead. The isInvert argument is applied only after the selection has been
        /// settled.
        /// </summary>
        private static void ApplyConstraintValues(SearchOrReplaceConstraintViewModel targetConstraint, SearchOrReplaceCategoryViewModel sourceCategory, IRepositoryBindingBase sourceItem, bool isInvert)
        {
            // This must come first because every case below searches
            // targetConstraint.SelectedCategoryViewModel.Items, which from here on is
            // sourceCategory.Items. The chosen target entry is therefore always an object from the
            // source category's own list. Values copied onto it change that shared list entry, not
            // a private copy.
            targetConstraint.SelectedCategoryViewModel = sourceCategory;

            // An attribute with no case here falls through untouched. Only the placeholder checks
            // and the IsInvert assignment after the switch then affect the constraint.
            switch (sourceCategory.DrawingAttribute)
            {
                case DrawingAttributeKind.CA:
                {
                    // OfType is lazy, so the filter only runs when FirstOrDefault enumerates it
                    // below. A source that is not a color arrangement item never enumerates the
                    // list at all.
                    var colorArrangeItems = targetConstraint.SelectedCategoryViewModel.Items.OfType<SearchAndReplaceColorArrangeElementItemViewModel>();
                    if (sourceItem is SearchAndReplaceColorArrangeElementItemViewModel sourceColorArrangeItem)
                    {
                        // Color arrangement entries are identified by the Key of their wrapped
                        // ColorArrangementLocalViewModel, not by object identity, so an equivalent
                        // entry in the list is found even if it is a different instance.
                        var keyToSelect = sourceColorArrangeItem.ColorArrangementLocalViewModel.Key;
                        // FirstOrDefault takes the first entry whose key compares equal with ==.
                        // If several share a key, only the earliest in Items can ever be selected.
                        var matchingItem = colorArrangeItems.FirstOrDefault(item => item.ColorArrangementLocalViewModel.Key == keyToSelect);
                        // With no matching key the previous SelectedItem is left in place rather
                        // than cleared.
                        if (matchingItem != null)
                        {
                            targetConstraint.SelectedItem = matchingItem;
                        }
                    }
                    break;
                }
                case DrawingAttributeKind.MA:
                {
                    // Same pattern as the color arrangement case, applied to knitting arrangement
                    // entries.
                    var knittingArrangeItems = targetConstraint.SelectedCategoryViewModel.Items.OfType<SearchAndReplaceKnittingArrangeElementItemViewModel>();
                    if (sourceItem is SearchAndReplaceKnittingArrangeElementItemViewModel sourceKnittingArrangeItem)
                    {
                        // Knitting arrangement entries are matched through the Key of their
                        // ModuleArrangementLocalViewModel. A missing key again leaves the
                        // selection unchanged.
                        var keyToSelect = sourceKnittingArrangeItem.ModuleArrangementLocalViewModel.Key;
                        var matchingItem = knittingArrangeItems.FirstOrDefault(item => item.ModuleArrangementLocalViewModel.Key == keyToSelect);
                        if (matchingItem != null)
                        {
                            targetConstraint.SelectedItem = matchingItem;
                        }
                    }
                    break;
                }
                case DrawingAttributeKind.CarriageDirection:
                {
                    // The as cast yields null for a source of another type, which skips the case.
                    // This form repeats through the control-data cases below.
                    var sourceRealItem = sourceItem as IControlDataItemCarriageDirectionViewModel;
                    if (sourceRealItem != null)
                    {
                        // Matching uses ControlData.Equals, i.e. whatever equality ControlData's
                        // own type defines. First throws if the category holds no entry with equal
                        // ControlData, so the source must describe a value that exists in this
                        // category.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemCarriageDirectionViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.CollectionChamberMonitoring:
                {
                    var sourceRealItem = sourceItem as IControlDataItemCollectionChamberMonitoringViewModel;
                    if (sourceRealItem != null)
                    {
                        // Same ControlData lookup as carriage direction. No parameters are copied,
                        // so only the choice of entry is transferred.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemCollectionChamberMonitoringViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.Comb:
                {
                    var sourceRealItem = sourceItem as IControlDataItemCombViewModel;
                    if (sourceRealItem != null)
                    {
                        // The entry is located by ControlData first; the extra value below is not
                        // part of the match.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemCombViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        // TopPosition is a per-use parameter carried on the entry. It is written
                        // onto the shared list entry before selection, so the selected entry
                        // already holds the source's position when SelectedItem changes.
                        targetItem.TopPosition = sourceRealItem.TopPosition;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.HoldDownFront:
                {
                    var sourceRealItem = sourceItem as IControlDataItemHoldDownFrontViewModel;
                    if (sourceRealItem != null)
                    {
                        // Plain selection by ControlData; nothing else is copied for the front
                        // hold-down.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemHoldDownFrontViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.HoldDownRear:
                {
                    var sourceRealItem = sourceItem as IControlDataItemHoldDownRearViewModel;
                    if (sourceRealItem != null)
                    {
                        // Same as the front hold-down case, for the rear hold-down interface.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemHoldDownRearViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.LockBorderFixation:
                {
                    var selectedRealItem = sourceItem as IControlDataItemLockBorderFixationViewModel;
                    if (selectedRealItem != null)
                    {
                        // Only the variable name differs here; the lookup by ControlData and the
                        // throw on no match are the same as the neighbouring cases.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemLockBorderFixationViewModel>().First(item => item.ControlData.Equals(selectedRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.SystemFunction:
                {
                    var sourceRealItem = sourceItem as IControlDataItemSystemFunctionViewModel;
                    if (sourceRealItem != null)
                    {
                        // System function entries are matched by ControlData and selected without
                        // copying any values.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemSystemFunctionViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.IntarsiaBinding:
                {
                    var sourceRealItem = sourceItem as IControlDataItemIntarsiaBindingViewModel;
                    if (sourceRealItem != null)
                    {
                        // Intarsia binding entries follow the same ControlData match with First,
                        // so a missing entry throws.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemIntarsiaBindingViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.KnittingInRacking:
                {
                    var sourceRealItem = sourceItem as IControlDataItemKnittingInRackingViewModel;
                    if (sourceRealItem != null)
                    {
                        // Racking knitting entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemKnittingInRackingViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.KnittingOut:
                {
                    var sourceRealItem = sourceItem as IControlDataItemKnittingOutViewModel;
                    if (sourceRealItem != null)
                    {
                        // Knitting-out entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemKnittingOutViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.KnittingSystem:
                {
                    var sourceRealItem = sourceItem as IControlDataItemKnittingSystemViewModel;
                    if (sourceRealItem != null)
                    {
                        // Knitting system entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemKnittingSystemViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.KwLayer:
                {
                    var sourceRealItem = sourceItem as IControlDataItemKwLayerViewModel;
                    if (sourceRealItem != null)
                    {
                        // Layer entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemKwLayerViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.LockRearrangeRow:
                {
                    var sourceRealItem = sourceItem as IControlDataItemLockRearrangeRowViewModel;
                    if (sourceRealItem != null)
                    {
                        // Lock-rearrange-row entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemLockRearrangeRowViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.MachineSlow:
                {
                    var sourceRealItem = sourceItem as IControlDataItemMachineSlowViewModel;
                    if (sourceRealItem != null)
                    {
                        // Slow-machine entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemMachineSlowViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.MachineStop:
                {
                    var sourceRealItem = sourceItem as IControlDataItemMachineStopViewModel;
                    if (sourceRealItem != null)
                    {
                        // Unlike its neighbours, this takes the first entry of the interface
                        // without comparing ControlData. The category is treated as having one
                        // machine-stop entry whose only variable part is the time value.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemMachineStopViewModel>().FirstOrDefault();
                        if (targetItem != null)
                        {
                            // Copies the time value. For example, a source with McStopDeziSec 25
                            // leaves the list entry holding 25 before it is selected.
                            targetItem.McStopDeziSec = sourceRealItem.McStopDeziSec;
                        }
                        // This assignment sits outside the null check. If the category has no
                        // machine-stop entry, SelectedItem becomes null rather than keeping its
                        // old value.
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.RackingAdditionalFrontValue:
                {
                    var sourceRealItem = sourceItem as IControlDataItemRackingAdditionalFrontValueViewModel;
                    if (sourceRealItem != null)
                    {
                        // Front additional racking values are selected by ControlData with nothing
                        // copied.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemRackingAdditionalFrontValueViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.RackingAdditionalRearValue:
                {
                    var sourceRealItem = sourceItem as IControlDataItemRackingAdditionalRearValueViewModel;
                    if (sourceRealItem != null)
                    {
                        // Rear additional racking values are selected by ControlData with nothing
                        // copied.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemRackingAdditionalRearValueViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.RackingRearType:
                {
                    var sourceRealItem = sourceItem as IControlDataItemRackingRearTypeViewModel;
                    if (sourceRealItem != null)
                    {
                        // Rear racking types are selected by ControlData with nothing copied.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemRackingRearTypeViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.RackingRearValue:
                {
                    var sourceRealItem = sourceItem as IControlDataItemRackingRearValueViewModel;
                    if (sourceRealItem != null)
                    {
                        // The rear racking value entry is found by ControlData and then receives
                        // the source's Value. ControlData identifies the kind of entry, while
                        // Value is the adjustable number carried along.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemRackingRearValueViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetItem.Value = sourceRealItem.Value;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.SeparateKnitAndTransfer:
                {
                    var sourceRealItem = sourceItem as IControlDataItemSeparateKnitAndTransferViewModel;
                    if (sourceRealItem != null)
                    {
                        // Separate knit-and-transfer entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemSeparateKnitAndTransferViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.Stroke:
                {
                    var sourceRealItem = sourceItem as IControlDataItemStrokeViewModel;
                    if (sourceRealItem != null)
                    {
                        // Stroke entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemStrokeViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.TakeDownFabricSensor:
                {
                    var sourceRealItem = sourceItem as IControlDataItemTakeDownFabricSensorViewModel;
                    if (sourceRealItem != null)
                    {
                        // Fabric sensor entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemTakeDownFabricSensorViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.TakeDownMainOpen:
                {
                    var sourceRealItem = sourceItem as IControlDataItemTakeDownMainOpenViewModel;
                    if (sourceRealItem != null)
                    {
                        // Found by ControlData; the closing delay is then copied so the selected
                        // entry reflects the source's timing.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemTakeDownMainOpenViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetItem.ClosingDelayTime = sourceRealItem.ClosingDelayTime;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.TransferCastingOffCombine:
                {
                    var sourceRealItem = sourceItem as IControlDataItemTransferCastingOffCombineViewModel;
                    if (sourceRealItem != null)
                    {
                        // Casting-off combine entries are matched by ControlData only.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemTransferCastingOffCombineViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.TransferMultiSystem:
                {
                    var sourceRealItem = sourceItem as IControlDataItemTransferMultiSystemViewModel;
                    if (sourceRealItem != null)
                    {
                        // This case copies the most: after the ControlData match, five transfer
                        // parameters are written onto the entry before it is selected. A parameter
                        // added to this interface is not carried over unless it is added to this
                        // list.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemTransferMultiSystemViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        // Distance, left and right order values, maximum distance and direction
                        // instruction are copied one by one. Their order does not matter for the
                        // result, since all are written before SelectedItem changes.
                        targetItem.DistanceFromRacking = sourceRealItem.DistanceFromRacking;
                        targetItem.FreeDefinedOrderValueLeft = sourceRealItem.FreeDefinedOrderValueLeft;
                        targetItem.FreeDefinedOrderValueRight = sourceRealItem.FreeDefinedOrderValueRight;
                        targetItem.MaxDistance = sourceRealItem.MaxDistance;
                        targetItem.TransferDirectionInstruction = sourceRealItem.TransferDirectionInstruction;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.TransferSurrounding:
                {
                    var sourceRealItem = sourceItem as IControlDataItemTransferSurroundingViewModel;
                    if (sourceRealItem != null)
                    {
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemTransferSurroundingViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        // Found by ControlData, then the source's Value is copied onto the entry.
                        targetItem.Value = sourceRealItem.Value;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.PresserFootW:
                {
                    // Uses a pattern variable instead of as; the effect is the same, and a source
                    // of another type skips the case.
                    if (sourceItem is IControlDataItemPresserFootWViewModel sourceRealItem)
                    {
                        // First with no predicate picks the first W presser-foot entry regardless
                        // of its current settings, and throws if there is none. The type kind and
                        // system side copied next are what distinguish the choice.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemPresserFootWViewModel>().First();
                        targetItem.PresserFootTypeKind = sourceRealItem.PresserFootTypeKind;
                        targetItem.PresserFootSystemSide = sourceRealItem.PresserFootSystemSide;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.PresserFootE:
                {
                    if (sourceItem is IControlDataItemPresserFootEViewModel sourceRealItem)
                    {
                        // Same as the W presser foot, for the E interface: the first entry is
                        // taken and its type kind and system side are overwritten.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemPresserFootEViewModel>().First();
                        targetItem.PresserFootTypeKind = sourceRealItem.PresserFootTypeKind;
                        targetItem.PresserFootSystemSide = sourceRealItem.PresserFootSystemSide;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.PresserFootS:
                {
                    var sourceRealItem = sourceItem as IControlDataItemPresserFootSViewModel;
                    if (sourceRealItem != null)
                    {
                        // Unlike the W and E variants, S presser-foot entries are matched by
                        // ControlData and nothing is copied.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemPresserFootSViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.CollectionClamp:
                {
                    var sourceRealItem = sourceItem as IControlDataItemCollectionClampViewModel;
                    if (sourceRealItem != null)
                    {
                        // FirstOrDefault plus the check below means an unmatched clamp leaves the
                        // previous selection, where most ControlData cases would throw.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemCollectionClampViewModel>().FirstOrDefault(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        if (targetItem != null)
                        {
                            // Value is copied only when a matching entry exists, so nothing in the
                            // list is modified on a miss.
                            targetItem.Value = sourceRealItem.Value;
                            targetConstraint.SelectedItem = targetItem;
                        }
                    }
                    break;
                }
                case DrawingAttributeKind.Ylc:
                {
                    if (sourceItem is IControlDataItemYlcViewModel sourceRealItem)
                    {
                        // The first yarn-length entry is taken unconditionally and receives only
                        // the source's IsOff flag. First throws if the category has none.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemYlcViewModel>().First();
                        targetItem.IsOff = sourceRealItem.IsOff;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                // This attribute has no lookup: the source item instance itself becomes the
                // selection. Any later change to that object is shared between source and target.
                case DrawingAttributeKind.CarriageSpeed:
                // other version: case DrawingAttributeKind.CombRelease:
                // other version: case DrawingAttributeKind.RackingAdditionalFrontType:
                // other version: case DrawingAttributeKind.RackingFront:
                // other version: case DrawingAttributeKind.RowRepeat:
                // other version: case DrawingAttributeKind.SensorReset:
                // other version: case DrawingAttributeKind.SinkerFront:
                // other version: case DrawingAttributeKind.SinkerRear:
                // other version: case DrawingAttributeKind.SpeedFront:
                // other version: case DrawingAttributeKind.SpeedRear:
                // other version: case DrawingAttributeKind.StitchFront:
                // other version: case DrawingAttributeKind.StitchRear:
                // other version: case DrawingAttributeKind.TakeDownAdditional:
                // other version: case DrawingAttributeKind.YarnCarrierPosition:
                // other version: case DrawingAttributeKind.YarnCarrierSpeed:
                // other version: case DrawingAttributeKind.YarnCarrierStop:
                // other version: case DrawingAttributeKind.Pattern:
                // other version: case DrawingAttributeKind.Remark:
                    targetConstraint.SelectedItem = sourceItem;
                    break;
                case DrawingAttributeKind.Color:
                {
                    // The color case needs the source to be a ColorSelectionViewModel and also
                    // works on the constraint's current SelectedItem. That is whatever the item is
                    // after the category assignment, and it must be a ColorSelectionViewModel too.
                    // Otherwise nothing happens.
                    if (sourceItem is ColorSelectionViewModel sourceColorSelection)
                    {
                        // Here the existing selected object is reused and only its key is changed,
                        // instead of another entry being chosen from Items.
                        if (targetConstraint.SelectedItem is ColorSelectionViewModel targetColorSelection)
                        {
                            // A key hidden in the target cannot be chosen. HiddenColors may be
                            // null, which means nothing is hidden. For example, if the source key
                            // is in HiddenColors, the key is cleared instead of copied.
                            if (targetColorSelection.HiddenColors != null && targetColorSelection.HiddenColors.Contains(sourceColorSelection.SelectedKey))
                            {
                                // Key16.Empty is set so the target shows no color rather than a
                                // hidden one.
                                targetColorSelection.SetSelectedKey(Key16.Empty);
                                // Returning here skips the placeholder checks and the IsInvert
                                // assignment, so the constraint keeps its previous invert flag on
                                // this path.
                                return;
                            }

                            // SelectedItem is not reassigned in this case, because the same
                            // instance only gets a new key.
                            targetColorSelection.SetSelectedKey(sourceColorSelection.SelectedKey);
                            // Called after SetSelectedKey so the constraint acts on the selected
                            // item with its new key, even though the SelectedItem reference did
                            // not change.
                            targetConstraint.ForceUpdateSelectedItem();
                        }
                    }
                    break;
                }
                case DrawingAttributeKind.FormBorderColor:
                {
                    // Form border colors are table entries, matched by Key instead of ControlData.
                    var tableItemFormBorderColorViewModel = sourceItem as ITableItemFormBorderColorViewModel;
                    if (tableItemFormBorderColorViewModel != null)
                    {
                        // FirstOrDefault by Key; the null check below keeps the old selection when
                        // the key is absent.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<ITableItemFormBorderColorViewModel>().FirstOrDefault(item => item.Key == tableItemFormBorderColorViewModel.Key);
                        if (targetItem != null)
                        {
                            targetConstraint.SelectedItem = targetItem;
                        }
                    }
                    break;
                }
                case DrawingAttributeKind.FormMark:
                {
                    // Form marks are table entries matched by Key, following the same no-throw
                    // pattern as the border colors.
                    var tableItemFormMarksViewModel = sourceItem as ITableItemFormMarksViewModel;
                    if (tableItemFormMarksViewModel != null)
                    {
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<ITableItemFormMarksViewModel>().FirstOrDefault(item => item.Key == tableItemFormMarksViewModel.Key);
                        if (targetItem != null)
                        {
                            targetConstraint.SelectedItem = targetItem;
                        }
                    }
                    break;
                }
                case DrawingAttributeKind.TakeDownMain:
                {
                    // The take-down category accepts two source shapes: a table entry matched by
                    // Key, or an additional control-data entry handled in the else branch.
                    var takeDownMainRepository = sourceItem as ITableItemTakeDownMainViewModel;
                    if (takeDownMainRepository != null)
                    {
                        // A table entry with a key that is not in Items leaves the selection as it
                        // was.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<ITableItemTakeDownMainViewModel>().FirstOrDefault(item => item.Key == takeDownMainRepository.Key);
                        if (targetItem != null)
                        {
                            targetConstraint.SelectedItem = targetItem;
                        }
                    }
                    else if (sourceItem is IControlDataItemTakeDownMainAdditionalViewModel takeDownMainAdditional)
                    {
                        // The additional entry is taken as the first of its interface, without a
                        // key or ControlData comparison, and only its Value is copied from the
                        // source.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemTakeDownMainAdditionalViewModel>().FirstOrDefault();
                        if (targetItem != null)
                        {
                            targetItem.Value = takeDownMainAdditional.Value;
                            targetConstraint.SelectedItem = targetItem;
                        }
                    }
                    break;
                }
                case DrawingAttributeKind.InsideOutsideForm:
                {
                    var sourceRealItem = sourceItem as InsideOutsideFormRepositoryItemViewModel;
                    if (sourceRealItem != null)
                    {
                        // Matched by the DrawingAttributeInsideOutsideForm value compared with ==.
                        // First throws when no entry carries that value.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<InsideOutsideFormRepositoryItemViewModel>().First(item => item.DrawingAttributeInsideOutsideForm == sourceRealItem.DrawingAttributeInsideOutsideForm);
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.Ypi:
                {
                    // Ypi also has two source shapes: table entries and additional control-data
                    // entries. Both are matched by Key, and neither copies any values.
                    var ypiViewModel = sourceItem as ITableItemYpiViewModel;
                    if (ypiViewModel != null)
                    {
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<ITableItemYpiViewModel>().FirstOrDefault(item => item.Key == ypiViewModel.Key);
                        if (targetItem != null)
                        {
                            targetConstraint.SelectedItem = targetItem;
                        }
                    }
                    else
                    {
                        // Reached only when the source is not a table Ypi entry. An unmatched
                        // additional key leaves the selection unchanged.
                        var ypiAdditionalViewModel = sourceItem as IControlDataItemYpiAdditionalViewModel;
                        if (ypiAdditionalViewModel != null)
                        {
                            var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemYpiAdditionalViewModel>().FirstOrDefault(item => item.Key == ypiAdditionalViewModel.Key);
                            if (targetItem != null)
                            {
                                targetConstraint.SelectedItem = targetItem;
                            }
                        }
                    }
                    break;
                }
                // For a fournisseur additional source, the type and group values are copied with
                // SetCal. The calls to .Value assume both are set on the source entry.
                // other version: case DrawingAttributeKind.FournisseurIndex:
                // {
                //     var tableItemFournisseurIndexViewModel = sourceItem as ITableItemFournisseurIndexViewModel;
                //     if (tableItemFournisseurIndexViewModel != null)
                //     {
                //         var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<ITableItemFournisseurIndexViewModel>().FirstOrDefault(item => item.Key == tableItemFournisseurIndexViewModel.Key);
                //         if (targetItem != null)
                //         {
                //             targetConstraint.SelectedItem = targetItem;
                //         }
                //     }
                //     else
                //     {
                //         var controlDataItemFournisseurAdditionalViewModel = sourceItem as IControlDataItemFournisseurAdditionalViewModel;
                //         if (controlDataItemFournisseurAdditionalViewModel != null)
                //         {
                //             var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemFournisseurAdditionalViewModel>().FirstOrDefault(item => item.Key == controlDataItemFournisseurAdditionalViewModel.Key);
                //             if (targetItem != null)
                //             {
                //                 targetItem.SetCal(controlDataItemFournisseurAdditionalViewModel.CalFournisseurType.Value, controlDataItemFournisseurAdditionalViewModel.CalFournisseurGroup.Value);
                //                 targetConstraint.SelectedItem = targetItem;
                //             }
                //         }
                //     }
                //     break;
                // }
                case DrawingAttributeKind.NeedleActions:
                {
                    var sourceRealItem = sourceItem as NeedleActionItemViewModel;
                    if (sourceRealItem != null)
                    {
                        // Needle action entries count as the same when their
                        // InnerNeedleActionItemViewModel compares equal with ==, so the target
                        // must wrap an inner view model that matches the source's. First throws
                        // otherwise.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<NeedleActionItemViewModel>().First(item => item.InnerNeedleActionItemViewModel == sourceRealItem.InnerNeedleActionItemViewModel);
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                // Symbol uses FirstOrDefault and assigns the result without a null check, so a
                // missing key clears the selection rather than throwing or keeping it.
                // other version: case DrawingAttributeKind.Symbol:
                // {
                //     var sourceRealItem = sourceItem as SymbolItemViewModel;
                //     if (sourceRealItem != null)
                //     {
                //         var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<SymbolItemViewModel>().FirstOrDefault(item => item.Key == sourceRealItem.Key);
                //         targetConstraint.SelectedItem = targetItem;
                //     }
                //     break;
                // }
                case DrawingAttributeKind.NeedleRangeMarks:
                {
                    var sourceRealItem = sourceItem as NeedleRangeMarkItemViewModel;
                    if (sourceRealItem != null)
                    {
                        // Needle range marks are matched through their InnerSymbolItemViewModel
                        // with ==, in the same way as needle actions. First throws when none
                        // matches.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<NeedleRangeMarkItemViewModel>().First(item => item.InnerSymbolItemViewModel == sourceRealItem.InnerSymbolItemViewModel);
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                // Knitting actions are not listed as items. The key or id is pushed into the
                // category's selector controller, whose resulting SelectedKnittingAction becomes
                // the selection. ForceUpdateSelectedItem is called so the update also takes effect
                // when the controller returns the same instance as before. A repository of another
                // type leaves everything unchanged.
                // other version: case DrawingAttributeKind.KnittingAction:
                // {
                //     if (sourceItem is KnittingActionSelectionItemViewModel sourceKnittingAction)
                //     {
                //         if (targetConstraint.SelectedCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController selectorController)
                //         {
                //             selectorController.ViewModel.KeyOrId = sourceKnittingAction.KeyOrId;
                //             targetConstraint.SelectedItem = selectorController.SelectedKnittingAction;
                //             targetConstraint.ForceUpdateSelectedItem();
                //         }
                //     }
                //     break;
                // }
                // Step marks are first matched by StepMarkType. For any type other than None, the
                // union key or id and the shape settings are copied onto that entry.
                // other version: case DrawingAttributeKind.StepMark:
                // {
                //     var sourceRealItem = sourceItem as StepMarkItemViewModel;
                //     if (sourceRealItem != null)
                //     {
                //         var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<StepMarkItemViewModel>().First(item => item.StepMarkType == sourceRealItem.StepMarkType);
                //         // Several entries may share StepMarkType.None, so a type match alone does
                //         // not identify one; in that case the lookup is repeated by key and no
                //         // shape values are copied.
                //         if (targetItem.StepMarkType != StepMarkType.None)
                //         {
                //             targetItem.UnionKeyOrId = sourceRealItem.UnionKeyOrId;
                //             targetItem.ShapeSteppingDirection = sourceRealItem.ShapeSteppingDirection;
                //             targetItem.ShapeNarrowingLook = sourceRealItem.ShapeNarrowingLook;
                //             targetItem.ShapeOverlapWidthNarrowing = sourceRealItem.ShapeOverlapWidthNarrowing;
                //             targetItem.ShapeOverlapWidthWidening = sourceRealItem.ShapeOverlapWidthWidening;
                //         }
                //         else
                //         {
                //             targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<StepMarkItemViewModel>().First(item => item.Key == sourceRealItem.Key);
                //         }
                //         targetConstraint.SelectedItem = targetItem;
                //     }
                //     break;
                // }
                case DrawingAttributeKind.SystemModification:
                {
                    var sourceRealItem = sourceItem as SystemModificationRepositoryItemViewModel;
                    if (sourceRealItem != null)
                    {
                        // System modification entries are matched by their wrapped
                        // SystemModificationItemViewModel with ==, and selected with nothing
                        // copied.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<SystemModificationRepositoryItemViewModel>().First(item => item.SystemModificationItemViewModel == sourceRealItem.SystemModificationItemViewModel);
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.YcPreset:
                {
                    var sourceRealItem = sourceItem as IControlDataItemYcPresetViewModel;
                    if (sourceRealItem != null)
                    {
                        // Found by ControlData; the three clamp and border offsets below are
                        // copied before selection so the entry carries the source's offsets.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemYcPresetViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        // The row and needle offsets are independent numbers. For example, a
                        // source with ClampOffsetRows 3 leaves the list entry at 3 whatever it
                        // held before.
                        targetItem.ClampOffsetRows = sourceRealItem.ClampOffsetRows;
                        targetItem.ClampOpenOffsetRows = sourceRealItem.ClampOpenOffsetRows;
                        targetItem.YcBorderPosOffsetNeedle = sourceRealItem.YcBorderPosOffsetNeedle;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
                case DrawingAttributeKind.CheckAreaYcOffset:
                {
                    var sourceRealItem = sourceItem as IControlDataItemCheckAreaYcOffsetViewModel;
                    if (sourceRealItem != null)
                    {
                        // After the ControlData match, the needle offset is copied into the
                        // target's nested SelectorValue, not into a property of the entry itself.
                        var targetItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemCheckAreaYcOffsetViewModel>().First(item => item.ControlData.Equals(sourceRealItem.ControlData));
                        targetItem.SelectorValue.OffsetNeedles = sourceRealItem.SelectorValue.OffsetNeedles;
                        targetConstraint.SelectedItem = targetItem;
                    }
                    break;
                }
            }

            // These checks run after the switch for every attribute, so a default placeholder
            // source overrides any selection made above. If the category has no such placeholder,
            // FirstOrDefault makes SelectedItem null.
            if (sourceItem is DefaultSearchAndReplaceItemViewModel)
            {
                targetConstraint.SelectedItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IRepositoryBindingBase>().FirstOrDefault(item => item is DefaultSearchAndReplaceItemViewModel);
            }

            // The unknown placeholder is handled the same way: the category's own unknown entry is
            // selected, or null when the list has none.
            if (sourceItem is IsUnknownSearchAndReplaceItemViewModel)
            {
                targetConstraint.SelectedItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IRepositoryBindingBase>().FirstOrDefault(item => item is IsUnknownSearchAndReplaceItemViewModel);
            }

            // The remove placeholder follows the same rule. The three checks are separate ifs, so
            // a source matching more than one type ends with the last match applied.
            if (sourceItem is RemoveSearchAndReplaceItemViewModel)
            {
                targetConstraint.SelectedItem = targetConstraint.SelectedCategoryViewModel.Items.OfType<IRepositoryBindingBase>().FirstOrDefault(item => item is RemoveSearchAndReplaceItemViewModel);
            }

            // Set last, on every path that reaches the end of the method. The hidden-color return
            // and any exception thrown by First leave the previous invert flag in place.
            targetConstraint.IsInvert = isInvert;
        }
    }
}
