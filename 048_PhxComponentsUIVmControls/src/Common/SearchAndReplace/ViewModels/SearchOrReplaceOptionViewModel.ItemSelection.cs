using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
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
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    /// <summary>
    /// The view model for search and replace options.
    /// </summary>
    public partial class SearchOrReplaceOptionViewModel : BindingBase,ICleanup
    {
        /// <summary>
        /// This method is used to select a specific item from each category, based on the passed value.
        /// </summary>
        private void SelectItem(DrawingAttributeKind drawingAttribute, object value)
        {
            // Get the right category
            SearchOrReplaceConstraintViewModel? constraint = ControlDataConstraints.FirstOrDefault(x => x.SelectedCategoryViewModel?.DrawingAttribute == drawingAttribute);
            // The lookup runs in two passes. Control data categories are searched first, and only
            // if none matches is the needle data list tried. So a kind present in both lists
            // always resolves to the control data constraint.
            if (constraint == null)
            {
                // Form needle data cannot be matched by its kind alone. The constraint is first
                // looked up by the form flags or by the active region key, and only then by the
                // kind as a fallback.
                if (false /* other version: drawingAttribute == DrawingAttributeKind.FormNeedleData */ && value is IDrawingAttributeFormNeedleData formNeedleData)
                {
                    // Except for step marks, if needle data has only region stuff, we need to select this
                    if (formNeedleData.ModuleRegionHost == null)
                    {
                        // Needle data constraints compare DrawingAttribute against FormFlags here,
                        // against a KeKey16 below, and against DrawingAttributeKind elsewhere. So
                        // this lookup only hits an entry whose DrawingAttribute compares equal to
                        // this flags value.
                        FormFlags formFlags = formNeedleData.FormFlags;
                        constraint = NeedleDataConstraints.FirstOrDefault(x => false /* other version: x.DrawingAttribute == formFlags */);
                    }
                    else if (formNeedleData.ModuleRegionHost != null)
                    {
                        // A host without an active regionized module falls back to KeKey16.Empty.
                        // In that case the match depends only on whether some constraint compares
                        // equal to that key.
                        KeKey16 key = formNeedleData.ActiveRegionizedDesignModuleData?.Key ?? KeKey16.Empty;
                        constraint = NeedleDataConstraints.FirstOrDefault(x => false /* other version: x.DrawingAttribute == key */);
                    }

                    // This is the last fallback for form needle data. If neither the flags nor the
                    // region key matched, the plain FormNeedleData kind is used.
                    if (constraint == null)
                    {
                        constraint = NeedleDataConstraints.FirstOrDefault(x => x.SelectedCategoryViewModel?.DrawingAttribute == drawingAttribute);
                    }
                }
                else
                {
                    // Every other kind that is missing from the control data list is looked up
                    // among the needle data constraints.
                    constraint = NeedleDataConstraints.FirstOrDefault(x => x.SelectedCategoryViewModel?.DrawingAttribute == drawingAttribute);
                }
            }

            // When no constraint is found in either list, nothing is selected and the method
            // returns without a change.
            if (constraint != null)
            {
                // The switch below branches on the category's kind, not on the drawingAttribute
                // argument. The two may differ when the constraint was matched by form flags or by
                // a key.
                SearchOrReplaceCategoryViewModel category = constraint.SelectedCategoryViewModel;

                // Select the right item in the selected category
                if (value is IDrawingAttributeDefault)
                {
                    // These marker values (default, unknown rear racking, delete) are checked
                    // before the category switch. They win over any per-kind handling, so a
                    // default value never reaches the typed casts below.
                    constraint.SelectedItem = constraint.SelectedCategoryViewModel.Items.OfType<DefaultSearchAndReplaceItemViewModel>().FirstOrDefault();
                }
                else if (value is IControlDataRackingRearValue { IsUnknown: true })
                {
                    // Only rear racking values flagged as unknown reach this branch. Known rear
                    // racking values continue to the RackingRearValue case.
                    constraint.SelectedItem = constraint.SelectedCategoryViewModel.Items.OfType<IsUnknownSearchAndReplaceItemViewModel>().FirstOrDefault();
                }
                else if (value is IDrawingAttributeDelete)
                {
                    // The first remove entry is selected. If the category has none, SelectedItem
                    // becomes null.
                    constraint.SelectedItem = constraint.SelectedCategoryViewModel.Items.OfType<RemoveSearchAndReplaceItemViewModel>().FirstOrDefault();
                }
                else if (value is IDrawingAttributeCdTransparent)
                {
                    // Nothing
                }
                else
                {
                    // Most cases below cast value directly to the interface that fits the
                    // category. A value of another type throws InvalidCastException. Cases that
                    // use "is" or "as" skip selection instead.
                    switch (category.DrawingAttribute)
                    {
                        // The match is by key rather than by the sequence number, as the existing
                        // comment notes. A value that is not color arrangement data leaves the
                        // selection unchanged.
                        // other version: case DrawingAttributeKind.ColorSequenceNumber: // Selection by key, because numbers would lead to problems.
                        //     IEnumerable<SearchAndReplaceColorArrangeElementItemViewModel> colorArrangeElements = constraint.SelectedCategoryViewModel.Items.OfType<SearchAndReplaceColorArrangeElementItemViewModel>();
                        //     if (value is IControlDataCA controlDataCA)
                        //     {
                        //         // Try select item
                        //         SearchAndReplaceColorArrangeElementItemViewModel? selected = colorArrangeElements.FirstOrDefault(x => x.Key == controlDataCA.Key);
                        //         if (selected != null)
                        //         {
                        //             constraint.SelectedItem = selected;
                        //             // This break only ends the switch early. It behaves the same
                        //             // as the break that follows.
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.DirectionKind:
                        // {
                        //     // The sbyte instruction is compared against the item Value. If no item
                        //     // matches, the selection is cleared to null.
                        //     sbyte realValue = ((IControlDataCarriageDirection)value).CarriageDirectionInstruction;
                        //     constraint.SelectedItem = category.Items.OfType<IControlDataItemCarriageDirectionViewModel>().FirstOrDefault(x => x.Value == realValue);
                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.CollectionClampTopPressure:
                            // Each clamp item with a matching instruction gets its own constraint.
                            // The first one reuses the found constraint. After that, constraint is
                            // nulled so the next match creates a new multi-usage constraint. For
                            // example, two matching items give the existing constraint plus one
                            // new one.
                        //     foreach (CollectionClampItem collectionClampItem in ((IControlDataCollectionClamp)value).Items)
                        //     {
                        //         IControlDataItemCollectionClampViewModel? selectedItem = category.Items.OfType<IControlDataItemCollectionClampViewModel>().FirstOrDefault(x => x.Instruction == collectionClampItem.Instruction);
                        //         if (selectedItem != null)
                        //         {
                        //             // Special case as we select all top pressures
                        //             if (constraint == null)
                        //             {
                        //                 constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.CollectionClampTopPressure);
                        //             }

                        //             // The offset rows are copied onto the shared item view model
                        //             // before it is selected. If a later clamp item maps to the
                        //             // same view model, it overwrites this value.
                        //             selectedItem.Value = collectionClampItem.InstructionOffsetRows;
                        //             constraint.SelectedItem = selectedItem;
                        //             // The constraint is nulled so the next matching clamp item
                        //             // gets a new multi-usage constraint instead of replacing this
                        //             // selection.
                        //             constraint = null;
                        //         }
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.VelocityID:
                        //     if (category.Repository is ITableCarriageSpeedViewModel carriageSpeedViewModel)
                        //     {
                        //         // The Id is compared to value with == on object-typed operands.
                        //         // That is a reference comparison unless a user-defined operator is
                        //         // found at compile time, so only the identical instance matches.
                        //         ITableItemCarriageSpeedViewModel? itemToSelect = carriageSpeedViewModel.Items.FirstOrDefault(x => x.Id == value);
                        //         if (itemToSelect != null)
                        //         {
                        //             constraint.SelectedItem = itemToSelect;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        case DrawingAttributeKind.CollectionChamberMonitoring:
                        {
                            // If no item matches, the selection is cleared to null.
                            var realValue = ((IControlDataCollectionChamberMonitoring)value).CollectionChamberMonitoringInstruction;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemCollectionChamberMonitoringViewModel>().FirstOrDefault(x => x.CollectionChamberMonitoringInstruction == realValue);
                            break;
                        }
                        // other version: case DrawingAttributeKind.CombInstruction:
                        // {
                        //     // The top position is copied only for Spread, and only when the data
                        //     // has one. Other instructions keep whatever top position the item
                        //     // already holds.
                        //     CombInstruction? realValue = ((IControlDataComb)value).CombInstruction;
                        //     IControlDataItemCombViewModel? item = category.Items.OfType<IControlDataItemCombViewModel>().FirstOrDefault(x => x.Instruction == realValue);
                        //     if (false /* other version: realValue == CombInstruction.Spread */ && item != null && ((IControlDataComb)value).TopPosition is { } val)
                        //     {
                        //         item.TopPosition = val;
                        //     }

                        //     // This is set even when item is null, which clears the selection.
                        //     constraint.SelectedItem = item;
                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.CycleID:
                        // {
                        //     // The value must be a list of cycle references. A single reference or
                        //     // any other type selects nothing, without throwing.
                        //     if (category.Repository is ITableCycleViewModel tableCycleViewModel)
                        //     {
                        //         // Table can have multiple references, so select from list
                        //         if (value is List<ITableItemRefCycle> tableItemCycles)
                        //         {
                        //             // The first matched key reuses the found constraint. Each
                        //             // later match gets a new multi-usage constraint. A key missing
                        //             // from the table leaves the current constraint open for the
                        //             // next key.
                        //             foreach (ITableItemRefCycle tableItemCycle in tableItemCycles)
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     // A new constraint is created as soon as the loop
                        //                     // reaches a null constraint, even when the key then
                        //                     // turns out not to be in the table. An unmatched key
                        //                     // after a match therefore still adds an empty
                        //                     // constraint.
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.CycleID);
                        //                 }

                        //                 ITableItemCycleViewModel? itemCycleViewModel = tableCycleViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(tableItemCycle.Key));
                        //                 if (itemCycleViewModel != null)
                        //                 {
                        //                     constraint.SelectedItem = itemCycleViewModel;
                        //                     // The constraint is nulled so the next reference in
                        //                     // the list gets its own constraint.
                        //                     constraint = null;
                        //                 }
                        //             }
                        //         }
                        //     }

                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.ColumnCycleID:
                        // {
                        //     // This follows the same scheme as CycleID: one constraint per matched
                        //     // column cycle key, and only a List value is handled.
                        //     if (category.Repository is ITableColumnCycleViewModel tableColumnCycleViewModel)
                        //     {
                        //         // Table can have multiple references, so select from list
                        //         if (value is List<ITableItemRefColumnCycle> tableItemColumnCycles)
                        //         {
                        //             foreach (ITableItemRefColumnCycle tableItemColumnCycle in tableItemColumnCycles)
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     // As in the cycle case, the constraint is created
                        //                     // before the key is known to match.
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.ColumnCycleID);
                        //                 }

                        //                 ITableItemColumnCycleViewModel? itemColumnCycleViewModel = tableColumnCycleViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(tableItemColumnCycle.Key));
                        //                 if (itemColumnCycleViewModel != null)
                        //                 {
                        //                     constraint.SelectedItem = itemColumnCycleViewModel;
                        //                     constraint = null;
                        //                 }
                        //             }
                        //         }
                        //     }

                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.YcPresetType:
                        // {
                        //     // One preset value can carry several independent settings. Each
                        //     // setting that is set selects its own item. The first one uses the
                        //     // found constraint, and each later one gets a new multi-usage
                        //     // constraint.
                        //     if (category.Repository is YarnCarrierPresetRepository yarnCarrierPresetRepository)
                        //     {
                        //         if (value is IControlDataYcPreset realValue)
                        //         {
                        //             // Undefined means no clamp instruction, so this setting is
                        //             // skipped and constraint stays available for the next set
                        //             // property.
                        //             if (realValue.ClampInstruction != ClampInstruction.Undefined)
                        //             {
                        //                 IControlDataItemYcPresetViewModel? item = yarnCarrierPresetRepository.Items.FirstOrDefault(itm => itm.ClampInstruction == realValue.ClampInstruction);
                        //                 if (item != null)
                        //                 {
                        //                     // The three offset values are copied onto every
                        //                     // matched item in every branch, so each selected item
                        //                     // shows the same offsets as the source data.
                        //                     item.ClampOffsetRows = realValue.ClampOffsetRows;
                        //                     item.ClampOpenOffsetRows = realValue.ClampOpenOffsetRows;
                        //                     item.YcBorderPosOffsetNeedle = realValue.YcBorderPosOffsetNeedle;
                        //                 }

                        //                 // This is assigned even when item is null, which clears
                        //                 // the selection. The constraint is still used up in that
                        //                 // case.
                        //                 constraint.SelectedItem = item;
                        //                 constraint = null;
                        //             }

                        //             // A null IsSwing means the setting is absent. Both true and
                        //             // false count as set and get matched.
                        //             if (realValue.IsSwing.HasValue)
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.YcPresetType);
                        //                 }

                        //                 IControlDataItemYcPresetViewModel? item = yarnCarrierPresetRepository.Items.FirstOrDefault(itm => itm.IsSwing == realValue.IsSwing.Value);
                        //                 if (item != null)
                        //                 {
                        //                     item.ClampOffsetRows = realValue.ClampOffsetRows;
                        //                     item.ClampOpenOffsetRows = realValue.ClampOpenOffsetRows;
                        //                     item.YcBorderPosOffsetNeedle = realValue.YcBorderPosOffsetNeedle;
                        //                 }

                        //                 constraint.SelectedItem = item;
                        //                 // This repeats the lookup from above and assigns the same
                        //                 // result again.
                        //                 constraint.SelectedItem = yarnCarrierPresetRepository.Items.FirstOrDefault(itm => itm.IsSwing == realValue.IsSwing.Value);
                        //                 constraint = null;
                        //             }

                        //             // As with IsSwing, null means absent, and false is a real
                        //             // value that gets matched.
                        //             if (realValue.IsExcludeFromCombining.HasValue)
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.YcPresetType);
                        //                 }

                        //                 IControlDataItemYcPresetViewModel? item = yarnCarrierPresetRepository.Items.FirstOrDefault(itm => itm.IsExcludeFromCombining == realValue.IsExcludeFromCombining.Value);
                        //                 if (item != null)
                        //                 {
                        //                     item.ClampOffsetRows = realValue.ClampOffsetRows;
                        //                     item.ClampOpenOffsetRows = realValue.ClampOpenOffsetRows;
                        //                     item.YcBorderPosOffsetNeedle = realValue.YcBorderPosOffsetNeedle;
                        //                 }

                        //                 constraint.SelectedItem = item;
                        //                 constraint.SelectedItem = yarnCarrierPresetRepository.Items.FirstOrDefault(itm => itm.IsExcludeFromCombining == realValue.IsExcludeFromCombining.Value);
                        //                 constraint = null;
                        //             }

                        //             // This is the open clamp instruction, matched separately from
                        //             // the closing clamp instruction above.
                        //             if (realValue.ClampOpenInstruction != ClampInstruction.Undefined)
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.YcPresetType);
                        //                 }

                        //                 IControlDataItemYcPresetViewModel? item = yarnCarrierPresetRepository.Items.FirstOrDefault(itm => itm.ClampOpenInstruction == realValue.ClampOpenInstruction);
                        //                 if (item != null)
                        //                 {
                        //                     item.ClampOffsetRows = realValue.ClampOffsetRows;
                        //                     item.ClampOpenOffsetRows = realValue.ClampOpenOffsetRows;
                        //                     item.YcBorderPosOffsetNeedle = realValue.YcBorderPosOffsetNeedle;
                        //                 }

                        //                 constraint.SelectedItem = item;
                        //                 constraint = null;
                        //             }

                        //             // The default enum value is treated as no border position.
                        //             // This step is last and does not null constraint, because
                        //             // nothing follows it.
                        //             if (realValue.YcBorderPos != default(YCBorderPos))
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.YcPresetType);
                        //                 }

                        //                 IControlDataItemYcPresetViewModel? item = yarnCarrierPresetRepository.Items.FirstOrDefault(itm => itm.YcBorderPos == realValue.YcBorderPos);
                        //                 if (item != null)
                        //                 {
                        //                     item.ClampOffsetRows = realValue.ClampOffsetRows;
                        //                     item.ClampOpenOffsetRows = realValue.ClampOpenOffsetRows;
                        //                     item.YcBorderPosOffsetNeedle = realValue.YcBorderPosOffsetNeedle;
                        //                 }

                        //                 constraint.SelectedItem = item;
                        //             }
                        //         }
                        //     }

                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.HoldDownFrontTensionValue:
                        // {
                        //     // The tension is matched as an sbyte. If no entry has that value, the
                        //     // selection is cleared.
                        //     sbyte realValue = ((IControlDataHoldDownFront)value).Value;
                        //     constraint.SelectedItem = category.Items.OfType<IControlDataItemHoldDownFrontViewModel>().FirstOrDefault(x => x.Value == realValue);
                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.HoldDownRearTensionValue:
                        // {
                        //     sbyte realValue = ((IControlDataHoldDownRear)value).Value;
                        //     constraint.SelectedItem = category.Items.OfType<IControlDataItemHoldDownRearViewModel>().FirstOrDefault(x => x.Value == realValue);
                        //     break;
                        // }
                        case DrawingAttributeKind.LockBorderFixation:
                        {
                            // Only the true and false entries can match here.
                            var realValue = ((IControlDataLockBorderFixation)value).Lock;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemLockBorderFixationViewModel>().FirstOrDefault(x => x.Lock == realValue);
                            break;
                        }
                        case DrawingAttributeKind.SystemFunction:
                        {
                            var realValue = ((IControlDataSystemFunction)value).SystemFunction;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemSystemFunctionViewModel>().FirstOrDefault(x => x.SystemFunction == realValue);
                            break;
                        }
                        case DrawingAttributeKind.SintralFunction:
                        {
                            // A value that is not a single function call reference is ignored.
                            if (value is ITableItemRefRowSintralFunctionCall tableItemRefRowSintralFunctionCall)
                            {
                                // The Key is compared with ==. Whether that compares by value
                                // depends on the Key type.
                                ITableItemRowSintralFunctionCallViewModel? item = category.Items.OfType<ITableItemRowSintralFunctionCallViewModel>().FirstOrDefault(x => x.Key == tableItemRefRowSintralFunctionCall.Key);
                                constraint.SelectedItem = item;
                            }

                            break;
                        }
                        case DrawingAttributeKind.NeedleBedDistance:
                        {
                            // This is matched by Id, not by Key like most table references.
                            if (value is ITableItemRefNeedleBedDistance tableItemRefNeedleBedDistance)
                            {
                                constraint.SelectedItem = category.Items.OfType<ITableItemNeedleBedDistanceViewModel>().FirstOrDefault(x => x.Key == tableItemRefNeedleBedDistance.Key);
                            }

                            break;
                        }
                        case DrawingAttributeKind.IntarsiaBinding:
                        {
                            bool? realValue = ((IControlDataIntarsiaBinding)value).IsIntarsiaBinding;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemIntarsiaBindingViewModel>().FirstOrDefault(x => x.IsIntarsiaBinding == realValue);
                            break;
                        }
                        case DrawingAttributeKind.KnittingInRacking:
                        {
                            // The IsVjaV flag is matched against the boolean item value.
                            bool? realValue = ((IControlDataKnittingInRacking)value).IsVjaV;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemKnittingInRackingViewModel>().FirstOrDefault(x => x.IsVjaV == realValue);
                            break;
                        }
                        case DrawingAttributeKind.KnittingOut:
                        {
                            bool? realValue = ((IControlDataKnittingOut)value).IsKnittingOut;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemKnittingOutViewModel>().FirstOrDefault(x => x.IsKnittingOut == realValue);
                            break;
                        }
                        case DrawingAttributeKind.KnittingSystem:
                        {
                            // The cast accepts null. A null value skips selection, but a value of
                            // another type throws.
                            IControlDataKnittingSystem? controlData = (IControlDataKnittingSystem?)value;
                            if (controlData != null)
                            {
                                KnittingSystem? realValue = controlData.KnittingSystemInstruction;
                                IControlDataItemKnittingSystemViewModel? item = category.Items.OfType<IControlDataItemKnittingSystemViewModel>().FirstOrDefault(itm => itm.KnittingSystemInstruction == realValue);
                                constraint.SelectedItem = item;
                            }

                            break;
                        }
                        // other version: case DrawingAttributeKind.KwLayerId:
                        // {
                        //     IControlDataKwLayer? controlData = (IControlDataKwLayer?)value;
                        //     if (controlData != null)
                        //     {
                        //         KwLayer? realValue = controlData.KnittingLayer;
                        //         constraint.SelectedItem = category.Items.OfType<IControlDataItemKwLayerViewModel>().FirstOrDefault(itm => itm.KnittingLayer == realValue);
                        //     }

                        //     break;
                        // }
                        case DrawingAttributeKind.LockRearrangeRow:
                        {
                            // A null value gives a null instruction. That then matches an item
                            // whose LockInstruction is also null, or none at all.
                            LockInstructionKind? realValue = ((IControlDataLockRearrangeRow?)value)?.LockInstruction;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemLockRearrangeRowViewModel>().FirstOrDefault(itm => itm.LockInstruction == realValue);
                            break;
                        }
                        // other version: case DrawingAttributeKind.MaID:
                        // {
                        //     // This is matched by the knitting arrangement key. If nothing matches,
                        //     // the selection stays unchanged.
                        //     IEnumerable<SearchAndReplaceKnittingArrangeElementItemViewModel> knittingArrangeElements = constraint.SelectedCategoryViewModel.Items.OfType<SearchAndReplaceKnittingArrangeElementItemViewModel>();
                        //     IControlDataMa? controlDataMa = (IControlDataMa?)value;
                        //     if (controlDataMa != null)
                        //     {
                        //         // Try select item
                        //         Key16 maKeyToSelect = controlDataMa.Key;
                        //         SearchAndReplaceKnittingArrangeElementItemViewModel? selected = knittingArrangeElements.FirstOrDefault(x => x.Key == maKeyToSelect);
                        //         if (selected != null)
                        //         {
                        //             constraint.SelectedItem = selected;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // }
                        case DrawingAttributeKind.MachineSlow:
                        {
                            // Missing data counts as not slow, so a null value selects the false
                            // entry.
                            bool realValue = ((IControlDataMachineSlow?)value)?.IsSlow ?? false;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemMachineSlowViewModel>().FirstOrDefault(itm => itm.IsSlow == realValue); // Special case: no value = false
                            break;
                        }
                        case DrawingAttributeKind.MachineStop:
                        {
                            IControlDataMachineStop? controlData = (IControlDataMachineStop?)value;
                            // A stop without a time selects nothing, and the current selection
                            // stays.
                            if (controlData != null && controlData.McStopDeziSec.HasValue)
                            {
                                // The stored value is in tenths of a second and gets converted to
                                // seconds here. For example, 25 becomes 2.5.
                                double realValue = controlData.McStopDeziSec.Value / 10.0;
                                // The first machine stop item is used whatever value it holds. Its
                                // time is overwritten with the found one.
                                IControlDataItemMachineStopViewModel? item = category.Items.OfType<IControlDataItemMachineStopViewModel>().FirstOrDefault();
                                if (item != null)
                                {
                                    item.McStopDeziSec = realValue; // Set manually as UI converts value
                                }

                                constraint.SelectedItem = item;
                                break;
                            }

                            break;
                        }
                        // other version: case DrawingAttributeKind.PresserFootPressureFront:
                        // {
                        //     // The PresserFootPressureFront kind is read through the front racking
                        //     // additional value interface.
                        //     IControlDataRackingAdditionalFrontValue? controlData = (IControlDataRackingAdditionalFrontValue?)value;
                        //     if (controlData != null)
                        //     {
                        //         sbyte? realValue = controlData.Value;
                        //         // Both sides are widened to int? so that null matches only null,
                        //         // and equal numbers match across types.
                        //         constraint.SelectedItem = category.Items.OfType<IControlDataItemRackingAdditionalFrontValueViewModel>().FirstOrDefault(itm => (int?)itm.Value == (int?)realValue);
                        //     }

                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.PresserFootPressureRear:
                        // {
                        //     // The PresserFootPressureRear kind is read through the rear racking
                        //     // additional value interface.
                        //     IControlDataRackingAdditionalRearValue? controlData = (IControlDataRackingAdditionalRearValue?)value;
                        //     if (controlData != null)
                        //     {
                        //         sbyte? realValue = controlData.Value;
                        //         constraint.SelectedItem = category.Items.OfType<IControlDataItemRackingAdditionalRearValueViewModel>().FirstOrDefault(itm => (int?)itm.Value == (int?)realValue);
                        //     }

                        //     break;
                        // }
                        case DrawingAttributeKind.RackingCorrection:
                        {
                            if (category.Repository is ITableRackingCorrectionViewModel tableRackingCorrectionViewModel)
                            {
                                // The value itself is compared as the key, with reference equality
                                // on object. The same applies to the other table cases below that
                                // use x.Key == value.
                                ITableItemRackingCorrectionViewModel? itemToSelect = tableRackingCorrectionViewModel.Items.FirstOrDefault(x => x.Key.Equals(value));
                                if (itemToSelect != null)
                                {
                                    constraint.SelectedItem = itemToSelect;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.PresserFootCorrection:
                        {
                            if (category.Repository is ITablePresserFootCorrectionViewModel tablePresserFootCorrectionViewModel)
                            {
                                ITableItemPresserFootCorrectionViewModel? itemToSelect = tablePresserFootCorrectionViewModel.Items.FirstOrDefault(x => x.Key.Equals(value));
                                if (itemToSelect != null)
                                {
                                    constraint.SelectedItem = itemToSelect;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.RackingRearType:
                        {
                            // A null value is skipped. Any other type that does not implement the
                            // interface throws.
                            IControlDataRackingRearType? controlData = (IControlDataRackingRearType?)value;
                            if (controlData != null)
                            {
                                RackingTypeKind? realValue = controlData.RackingType;
                                constraint.SelectedItem = category.Items.OfType<IControlDataItemRackingRearTypeViewModel>().FirstOrDefault(itm => itm.RackingType == realValue);
                            }

                            break;
                        }
                        case DrawingAttributeKind.RackingRearValue:
                        {
                            IControlDataRackingRearValue? controlData = (IControlDataRackingRearValue?)value;
                            if (controlData != null)
                            {
                                sbyte? realValue = controlData.Value;
                                constraint.SelectedItem = category.Items.OfType<IControlDataItemRackingRearValueViewModel>().FirstOrDefault(itm => (int?)itm.Value == (int?)realValue);
                            }

                            break;
                        }
                        // The front and rear kinds share the reclaiming table and the same lookup.
                        case DrawingAttributeKind.ReclaimingFront:
                        case DrawingAttributeKind.ReclaimingRear:
                        {
                            if (category.Repository is ITableReclaimingViewModel tableReclaimingViewModel)
                            {
                                ITableItemReclaimingViewModel? itemToSelect = tableReclaimingViewModel.Items.FirstOrDefault(x => x.Key.Equals(value));
                                if (itemToSelect != null)
                                {
                                    constraint.SelectedItem = itemToSelect;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.SeparateKnitAndTransfer:
                        {
                            // Missing data counts as no separation, as it does for MachineSlow.
                            bool realValue = ((IControlDataSeparateKnitAndTransfer?)value)?.IsSeparation ?? false;
                            constraint.SelectedItem = category.Items.OfType<IControlDataItemSeparateKnitAndTransferViewModel>().FirstOrDefault(x => x.IsSeparation == realValue);
                            break;
                        }
                        case DrawingAttributeKind.SintralPrint:
                        {
                            if (category.Repository is ITableSintralPrintViewModel tableSintralPrintViewModel)
                            {
                                // Table can have multiple references, so select from list
                                List<ITableItemRefSintralPrint>? tableItemSintralPrints = (List<ITableItemRefSintralPrint>?)value;
                                if (tableItemSintralPrints != null)
                                {
                                    foreach (ITableItemRefSintralPrint tableItemSintralPrint in tableItemSintralPrints)
                                    {
                                        if (constraint == null)
                                        {
                                            // This uses the same scheme as the cycle lists, with
                                            // one constraint per matched reference.
                                            constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.SintralPrint);
                                        }

                                        ITableItemSintralPrintViewModel? itemSintralPrintViewModel = tableSintralPrintViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(tableItemSintralPrint.Key));
                                        if (itemSintralPrintViewModel != null)
                                        {
                                            constraint.SelectedItem = itemSintralPrintViewModel;
                                            constraint = null;
                                        }
                                    }
                                }
                            }

                            break;
                        }
                        // Knit and transfer on the front both resolve through the first stitch
                        // length table.
                        // other version: case DrawingAttributeKind.StitchLengthMachineKnitFront:
                        // other version: case DrawingAttributeKind.StitchLengthMachineTransferFront:
                        //     if (category.Repository is ITableStitchLengthViewModel tableStitchLengthViewModel)
                        //     {
                        //         ITableItemStitchLengthViewModel? itemToSelect = tableStitchLengthViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //         if (itemToSelect != null)
                        //         {
                        //             constraint.SelectedItem = itemToSelect;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // Knit and transfer on the rear use the second stitch length table.
                        // other version: case DrawingAttributeKind.StitchLengthMachineKnitRear:
                        // other version: case DrawingAttributeKind.StitchLengthMachineTransferRear:
                        //     if (category.Repository is ITableStitchLengthSecondViewModel tableStitchLengthSecondViewModel)
                        //     {
                        //         ITableItemStitchLengthSecondViewModel? itemToSelect = tableStitchLengthSecondViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //         if (itemToSelect != null)
                        //         {
                        //             constraint.SelectedItem = itemToSelect;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        case DrawingAttributeKind.FormBorderColor:
                            if (category.Repository is ITableFormBorderColorViewModel tableFormBorderColorViewModel)
                            {
                                ITableItemFormBorderColorViewModel? itemToSelect = tableFormBorderColorViewModel.Items.FirstOrDefault(x => x.Key.Equals(value));
                                if (itemToSelect != null)
                                {
                                    constraint.SelectedItem = itemToSelect;
                                    break;
                                }
                            }

                            break;
                        case DrawingAttributeKind.FormMark:
                            if (category.Repository is ITableFormMarksViewModel tableFormMarksViewModel)
                            {
                                ITableItemFormMarksViewModel? itemToSelect = tableFormMarksViewModel.Items.FirstOrDefault(x => x.Key.Equals(value));
                                if (itemToSelect != null)
                                {
                                    constraint.SelectedItem = itemToSelect;
                                    break;
                                }
                            }

                            break;
                        // The Stop kind is read as stroke control data.
                        // other version: case DrawingAttributeKind.Stop:
                        // {
                        //     IControlDataStroke? controlData = (IControlDataStroke?)value;
                        //     if (controlData != null)
                        //     {
                        //         Stroke? realValue = controlData.StrokeInstruction;
                        //         constraint.SelectedItem = category.Items.OfType<IControlDataItemStrokeViewModel>().FirstOrDefault(itm => itm.StrokeInstruction == realValue);
                        //     }

                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.TakeDownAuxiliaryFront:
                        //     if (category.Repository is ITableTakeDownAuxiliaryViewModel tableTakeDownAuxiliaryViewModel)
                        //     {
                        //         ITableItemTakeDownAuxiliaryViewModel? itemToSelect = tableTakeDownAuxiliaryViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //         if (itemToSelect != null)
                        //         {
                        //             constraint.SelectedItem = itemToSelect;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        case DrawingAttributeKind.TakeDownFabricSensor:
                        {
                            IControlDataTakeDownFabricSensor? controlData = (IControlDataTakeDownFabricSensor?)value;
                            if (controlData != null)
                            {
                                TakeDownFabricSensor? realValue = controlData.TakeDownFabricSensorInstruction;
                                constraint.SelectedItem = category.Items.OfType<IControlDataItemTakeDownFabricSensorViewModel>()
                                                                  .FirstOrDefault(itm => itm.TakeDownFabricSensorInstruction == realValue);
                            }

                            break;
                        }
                        // other version: case DrawingAttributeKind.TakeDownMainTensionFront:
                        //     if (category.Repository is ITableTakeDownMainViewModel tableTakeDownMainViewModel)
                        //     {
                        //         // Using "as" lets a plain table reference through here, with
                        //         // value2 left null, so it falls through to the key lookup below.
                        //         IControlDataTakeDownMain? value2 = value as IControlDataTakeDownMain;
                        //         // Additional values bypass the table. The first additional item
                        //         // gets the value copied in and is selected, and the case ends even
                        //         // if no such item exists.
                        //         if (value2?.TakeDownMainInstruction == TakeDownMain.UseAdditionalValues)
                        //         {
                        //             IControlDataItemTakeDownMainAdditionalViewModel? item = category.Items.OfType<IControlDataItemTakeDownMainAdditionalViewModel>().FirstOrDefault();
                        //             if (item != null)
                        //             {
                        //                 item.Value = value2.Value;
                        //                 constraint.SelectedItem = item;
                        //             }

                        //             break;
                        //         }

                        //         ITableItemTakeDownMainViewModel? itemToSelect = tableTakeDownMainViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //         if (itemToSelect != null)
                        //         {
                        //             constraint.SelectedItem = itemToSelect;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        case DrawingAttributeKind.TakeDownMainOpen:
                        {
                            IControlDataTakeDownMainOpen? controlData = (IControlDataTakeDownMainOpen?)value;
                            if (controlData != null)
                            {
                                TakeDownMainOpen? realValue = controlData.TakeDownMainOpenInstruction;
                                IControlDataItemTakeDownMainOpenViewModel? item = category.Items.OfType<IControlDataItemTakeDownMainOpenViewModel>()
                                                                 .FirstOrDefault(itm => itm.TakeDownMainOpenInstruction == realValue);
                                if (item != null)
                                {
                                    // The delay time is copied onto the shared item before
                                    // selection, so the filter reflects the found delay.
                                    item.ClosingDelayTime = controlData.ClosingDelayTime;
                                    constraint.SelectedItem = item;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.TransferCastingOffCombine:
                        {
                            IControlDataTransferCastingOffCombine? controlData = (IControlDataTransferCastingOffCombine?)value;
                            if (controlData != null)
                            {
                                TransferCastingOffCombine? realValue = controlData.TransferCastingOffCombineInstruction;
                                constraint.SelectedItem = category.Items.OfType<IControlDataItemTransferCastingOffCombineViewModel>()
                                                                  .FirstOrDefault(itm => itm.TransferCastingOffCombineInstruction == realValue);
                            }

                            break;
                        }
                        case DrawingAttributeKind.TransferMultiSystem:
                        {
                            IControlDataTransferMultiSystem? controlData = (IControlDataTransferMultiSystem?)value;
                            if (controlData != null)
                            {
                                TransferMultiSystem? realValue = controlData.TransferMultiSystemInstruction;
                                IControlDataItemTransferMultiSystemViewModel? item = category.Items.OfType<IControlDataItemTransferMultiSystemViewModel>().FirstOrDefault(itm => itm.TransferMultiSystemInstruction == realValue);
                                // The extra transfer parameters are copied only when an item
                                // matches the instruction. If nothing matches, the selection is
                                // left as it was.
                                if (item != null)
                                {
                                    item.DistanceFromRacking = controlData.DistanceFromRacking; // Initialize property
                                    item.FreeDefinedOrderValueLeft = controlData.FreeDefinedOrderValueLeft; // Initialize property
                                    item.FreeDefinedOrderValueRight = controlData.FreeDefinedOrderValueRight; // Initialize property
                                    item.MaxDistance = controlData.MaxDistance; // Initialize property
                                    item.TransferDirectionInstruction = controlData.TransferDirectionInstruction; // Initialize property
                                    constraint.SelectedItem = item;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.TransferSeparateKw:
                        {
                            IControlDataTransferSeparateKw? controlData = (IControlDataTransferSeparateKw?)value;
                            if (controlData != null)
                            {
                                TransferSeparateKw? realValue = controlData.TransferSeparateKwInstruction;
                                constraint.SelectedItem = category.Items.OfType<IControlDataItemTransferSeparateKwViewModel>()
                                                                  .FirstOrDefault(itm => itm.TransferSeparateKwInstruction == realValue);
                            }

                            break;
                        }
                        case DrawingAttributeKind.TransferSurrounding:
                        {
                            IControlDataTransferSurrounding? controlData = (IControlDataTransferSurrounding?)value;
                            if (controlData != null)
                            {
                                TransferSurrounding? realValue = controlData.TransferSurroundingInstruction;
                                IControlDataItemTransferSurroundingViewModel? item = category.Items.OfType<IControlDataItemTransferSurroundingViewModel>()
                                                                  .FirstOrDefault(itm => itm.TransferSurroundingInstruction == realValue);
                                if (item != null)
                                {
                                    item.Value = controlData.Value; // Initialize property
                                    constraint.SelectedItem = item;
                                    break;
                                }
                            }

                            break;
                        }
                        // other version: case DrawingAttributeKind.PresserFootEmbossing:
                        // {
                        //     IControlDataPresserFootE? controlDataPresserFootE = (IControlDataPresserFootE?)value;
                        //     if (controlDataPresserFootE != null)
                        //     {
                        //         // There is no lookup. The first item is always used and takes the
                        //         // found type and side.
                        //         IControlDataItemPresserFootEViewModel? item = category.Items.OfType<IControlDataItemPresserFootEViewModel>().FirstOrDefault();
                        //         if (item != null)
                        //         {
                        //             item.PresserFootTypeKind = controlDataPresserFootE.PresserFootType; // Initialize property
                        //             item.PresserFootSystemSide = controlDataPresserFootE.SystemSide; // Initialize property
                        //             constraint.SelectedItem = item;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // }
                        case DrawingAttributeKind.PresserFootW:
                        {
                            IControlDataPresserFootW? controlDataPresserFootW = (IControlDataPresserFootW?)value;
                            if (controlDataPresserFootW != null)
                            {
                                // This mirrors PresserFootEmbossing, using the first W item.
                                IControlDataItemPresserFootWViewModel? item = category.Items.OfType<IControlDataItemPresserFootWViewModel>().FirstOrDefault();
                                if (item != null)
                                {
                                    item.PresserFootTypeKind = controlDataPresserFootW.PresserFootType;
                                    item.PresserFootSystemSide = controlDataPresserFootW.SystemSide;
                                    constraint.SelectedItem = item;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.PresserFootS:
                        {
                            // The null check comes before the cast. A non-null value of the wrong
                            // type still throws.
                            if (value != null)
                            {
                                IControlDataPresserFootS controlDataPresserFootS = (IControlDataPresserFootS)value;
                                // If no item matches, the selection is cleared to null.
                                IControlDataItemPresserFootSViewModel? item = category.Items.OfType<IControlDataItemPresserFootSViewModel>().FirstOrDefault(itm => itm.PresserFootSInstruction == controlDataPresserFootS.PresserFootInstruction);
                                constraint.SelectedItem = item;
                            }

                            break;
                        }
                        // other version: case DrawingAttributeKind.YlcStandard:
                        //     if (value != null)
                        //     {
                        //         IControlDataYlc controlDataYlc = (IControlDataYlc)value;
                        //         IControlDataItemYlcViewModel? item = category.Items.OfType<IControlDataItemYlcViewModel>().FirstOrDefault(itm => itm.Value == controlDataYlc.Ylc);
                        //         constraint.SelectedItem = item;
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.YciRef:
                        //     if (category.Repository is ITableYciViewModel tableYciViewModel)
                        //     {
                        //         ITableItemYciViewModel? itemToSelect = tableYciViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //         if (itemToSelect != null)
                        //         {
                        //             constraint.SelectedItem = itemToSelect;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.YdiRef:
                        //     if (category.Repository is ITableYdiViewModel tableYdiViewModel)
                        //     {
                        //         ITableItemYdiViewModel? itemToSelect = tableYdiViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //         if (itemToSelect != null)
                        //         {
                        //             constraint.SelectedItem = itemToSelect;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.FournisseurIndex:
                        //     if (category.Repository is ITableFournisseurIndexViewModel tableFournisseurIndexViewModel)
                        //     {
                        //         // There are three forms of value: a table reference, a control
                        //         // data entry with no fournisseur, and a calculated fournisseur.
                        //         // Any other instruction selects nothing.
                        //         if (value is ITableItemRefFournisseurIndex)
                        //         {
                        //             ITableItemFournisseurIndexViewModel? itemToSelect = tableFournisseurIndexViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //             if (itemToSelect != null)
                        //             {
                        //                 constraint.SelectedItem = itemToSelect;
                        //                 break;
                        //             }
                        //         }
                        //         else if (false /* other version: ((IControlDataFournisseur)value).Instruction == FournisseurInstructionKind.NoFournisseur */)
                        //         {
                        //             // The same key-equals-value lookup is used for the
                        //             // no-fournisseur instruction.
                        //             ITableItemFournisseurIndexViewModel? itemToSelect = tableFournisseurIndexViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //             if (itemToSelect != null)
                        //             {
                        //                 constraint.SelectedItem = itemToSelect;
                        //                 break;
                        //             }
                        //         }
                        //         else if (false /* other version: ((IControlDataFournisseur)value).Instruction == FournisseurInstructionKind.CalFournisseur */)
                        //         {
                        //             IControlDataItemFournisseurAdditionalViewModel? itemToSelect = category.Items.OfType<IControlDataItemFournisseurAdditionalViewModel>().FirstOrDefault();
                        //             if (itemToSelect != null)
                        //             {
                        //                 // For a calculated fournisseur, type and group must both
                        //                 // be set. If either is null, Value throws.
                        //                 itemToSelect.SetCal(((IControlDataFournisseur)value).CalFournisseurType!.Value, ((IControlDataFournisseur)value).CalFournisseurGroup!.Value);
                        //                 constraint.SelectedItem = itemToSelect;
                        //                 break;
                        //             }
                        //         }
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.YpiRef:
                        //     if (category.Repository is ITableYpiViewModel tableYpiViewModel)
                        //     {
                        //         // A set YPI instruction selects an additional item by kind.
                        //         // Without one, the value is treated as a table key.
                        //         if (value is IControlDataYpi controlData && controlData.YpiInstruction != null)
                        //         {
                        //             IControlDataItemYpiAdditionalViewModel? item = category.Items.OfType<IControlDataItemYpiAdditionalViewModel>().FirstOrDefault(x => x.YpiInstructionKind == controlData.YpiInstruction);
                        //             if (item != null)
                        //             {
                        //                 constraint.SelectedItem = item;
                        //                 break;
                        //             }
                        //         }
                        //         else
                        //         {
                        //             ITableItemYpiViewModel? item = tableYpiViewModel.Items.FirstOrDefault(x => x.Key == value);
                        //             if (item != null)
                        //             {
                        //                 constraint.SelectedItem = item;
                        //                 break;
                        //             }
                        //         }
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.ColorIndex:
                            // Color selection goes through the repository key, and then the
                            // constraint re-reads its selected item instead of having it assigned
                            // here.
                        //     if (category.Repository is ColorSelectionViewModel colors)
                        //     {
                        //         // This casts directly, so the value must be a color reference.
                        //         colors.SetSelectedKey(((ITableItemRefColor)value).Key);
                        //         constraint.ForceUpdateSelectedItem();
                        //         break;
                        //     }

                        //     break;
                        case DrawingAttributeKind.NeedleActions:
                        {
                            // Try to select the matching needle action item in the repository
                            if (category.Repository is NeedleActionRepository needleActions)
                            {
                                IDrawingAttributeNeedleActions needleAction = (IDrawingAttributeNeedleActions)value;
                                // The needle action IDs are compared with Equals, so the front and
                                // rear pair must match exactly.
                                NeedleActionItemViewModel? item = needleActions.Items.FirstOrDefault(itm => itm.InnerNeedleActionItemViewModel.NeedleActionIds.Equals(needleAction.NeedleActionIds));
                                if (item != null)
                                {
                                    constraint.SelectedItem = item;
                                    break;
                                }

                                // If we don't have any needle action when creating the search sheet, we don't want to show them, so there would be no items.
                                // When you have one item in the collection, it means that we have an empty search sheet and we need to add manually the current needle action instruction for
                                // Needle Actions (to have no variations in the combo box collection)
                                // Add an undefined instruction
                                if (needleActions.Items.Any())
                                {
                                    // The entry starts as Needle/Needle and is then overwritten.
                                    // Front and rear are copied after the Add.
                                    DefaultNeedleActionItemViewModel currentNeedleAction = new DefaultNeedleActionItemViewModel()
                                    {
                                        DisplayText = Translation["SearchAndReplace_Label_UndefinedNeedleAction"].ToString(),
                                        IndicatorIconResource = "NeedleActionToolwindow16",
                                        NeedleActionIds = new NeedleActionIds(NeedleActionId.Undefined, NeedleActionId.Undefined),
                                    };
                                    // This adds to the category items, so each search that reaches
                                    // this point appends another undefined entry.
                                    category.Items.Add(currentNeedleAction);

                                    // Init the instruction
                                    currentNeedleAction.NeedleActionIds.Front = needleAction.NeedleActionFront;
                                    currentNeedleAction.NeedleActionIds.Rear = needleAction.NeedleActionRear;

                                    constraint.SelectedItem = currentNeedleAction;
                                    break;
                                }
                            }

                            break;
                        }
                        // other version: case DrawingAttributeKind.SymbolUserData:
                        // {
                        //     // Try to select the matching symbol action item in the repository
                        //     if (category.Repository is SymbolRepositoryViewModel symbols)
                        //     {
                        //         // The value is unboxed to ushort. A boxed value of any other type
                        //         // throws InvalidCastException.
                        //         SymbolItemViewModel? item = symbols.Items.FirstOrDefault(itm => itm.Value == (ushort)value);
                        //         if (item != null)
                        //         {
                        //             constraint.SelectedItem = item;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.NeedleRangeMarkUserData:
                        // {
                        //     // Try to select the matching needle range mark item in the repository
                        //     if (category.Repository is NeedleRangeMarkRepositoryViewModel needleRangeMark)
                        //     {
                        //         // The unbox must also be exactly ushort, as for symbols.
                        //         NeedleRangeMarkItemViewModel? item = needleRangeMark.Items.FirstOrDefault(itm => itm.Value == (ushort)value);
                        //         if (item != null)
                        //         {
                        //             constraint.SelectedItem = item;
                        //             break;
                        //         }
                        //     }

                        //     break;
                        // }
                        case DrawingAttributeKind.KnittingElement:
                        {
                            SearchAndReplaceKnittingElementSelectorController? cm = constraint.SelectedCategoryViewModel.Repository as SearchAndReplaceKnittingElementSelectorController;
                            IDrawingAttributeKnittingElement? ele = (IDrawingAttributeKnittingElement?)value;
                            if (ele != null && cm != null)
                            {
                                // Setting KeyOrId makes the controller resolve
                                // SelectedKnittingAction. It is read back straight after.
                                cm.ViewModel.KeyOrId = GetUnionKeyOrIdToSelect(ele);
                                if (cm.SelectedKnittingAction != null)
                                {
                                    constraint.SelectedItem = cm.SelectedKnittingAction;
                                    break;
                                }
                                // Check if copied module is in cache of ModuleCollection
                                IModuleData? mod = DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ModuleService.LocalizeModule(ele.ModuleRegionHost!.Module, ParentViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection, false);
                                if (mod != null)
                                {
                                    // Module is found, we can get the correct unionKey in the module, and select the Knitting action.
                                    cm.ViewModel.KeyOrId = (UnionKeKeyOrId)mod.Key;
                                    // This can still assign null if the located key does not
                                    // resolve to an action.
                                    constraint.SelectedItem = cm.SelectedKnittingAction;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.InsideOutsideForm:
                        {
                            if (category.Repository is InsideOutsideFormRepositoryViewModel insideOutsideForm)
                            {
                                IDrawingAttributeInsideOutsideForm sourceValue = (IDrawingAttributeInsideOutsideForm)value;
                                // Both the inside flag and the outside flag must match.
                                InsideOutsideFormRepositoryItemViewModel? item = insideOutsideForm.Items.FirstOrDefault(itm => itm.DrawingAttributeInsideOutsideForm.IsInsideForm == sourceValue.IsInsideForm
                                    && itm.DrawingAttributeInsideOutsideForm.IsOutsideForm == sourceValue.IsOutsideForm);
                                if (item != null)
                                {
                                    constraint.SelectedItem = item;
                                    break;
                                }
                            }

                            break;
                        }
                        case DrawingAttributeKind.CheckAreaYcOffset:
                        {
                            IControlDataCheckAreaYcOffset? controlData = (IControlDataCheckAreaYcOffset?)value;
                            if (controlData != null)
                            {
                                // Each offset kind gets its own constraint with its needle offset
                                // copied in, using the multi-usage scheme.
                                foreach (CheckAreaYcOffsetData checkAreaYcOffsetData in controlData.Values)
                                {
                                    if (constraint == null)
                                    {
                                        constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.CheckAreaYcOffset);
                                    }

                                    IControlDataItemCheckAreaYcOffsetViewModel? item = constraint.SelectedCategoryViewModel.Items.OfType<IControlDataItemCheckAreaYcOffsetViewModel>().FirstOrDefault(itm => itm.SelectorValue.CheckAreaYcOffsetKind == checkAreaYcOffsetData.CheckAreaYcOffsetKind);
                                    if (item != null)
                                    {
                                        item.SelectorValue.OffsetNeedles = checkAreaYcOffsetData.OffsetNeedles;
                                        constraint.SelectedItem = item;
                                        constraint = null;
                                    }
                                }
                            }

                            break;
                        }
                        // other version: case DrawingAttributeKind.FormNeedleData:
                            // Select here form flags.
                        //     IDrawingAttributeFormNeedleData dataRow = (IDrawingAttributeFormNeedleData)value;
                        //     // If the repository is not a step mark view model, tmp is null and the
                        //     // flag loop below throws on tmp.Items.
                        //     StepMarkViewModel? tmp = category.Repository as StepMarkViewModel;
                        //     // Add a check in Form flags
                        //     if (dataRow.FormFlags != FormFlags.None)
                        //     {
                        //         // The bits in 0xFE00 are masked off before testing. For example,
                        //         // flags 0xFE03 become 0x0003, so only the low flags take part in
                        //         // the step mark matching.
                        //         FormFlags realValue = dataRow.FormFlags & (FormFlags)~0xFE00;
                        //         // The flags are tested in this order. Each one that is fully set
                        //         // selects its step mark in its own constraint.
                        //         FormFlags[] allFormFlags = [
                        //             FormFlags.StitchLengthMasterRearTransfer,
                        //             FormFlags.NoFrontNeedle,
                        //             FormFlags.NoRearNeedle, FormFlags.NarrowingM,
                        //             FormFlags.WideningM,
                        //             FormFlags.NoStitch,
                        //             FormFlags.StitchLengthMasterFrontTravellMaster,
                        //             FormFlags.StitchLengthMasterFrontTransfer,
                        //             FormFlags.NarrowingLeft,
                        //             FormFlags.WideningLeft,
                        //             FormFlags.WideningBindOff];

                        //         for (int i = 0; i < allFormFlags.Length; i++)
                        //         {
                        //             FormFlags formFlags = allFormFlags[i];
                        //             // All bits of the flag must be present. A combined flag does
                        //             // not match when only some of its bits are set.
                        //             if ((realValue & formFlags) == formFlags)
                        //             {
                        //                 StepMarkItemViewModel? item = tmp.Items.FirstOrDefault(itm => itm.StepMark == formFlags);
                        //                 if (item != null)
                        //                 {
                        //                     // A constraint registered for this flag is reused.
                        //                     // Otherwise a new multi-usage constraint is created.
                        //                     constraint = NeedleDataConstraints.FirstOrDefault(x => x.DrawingAttribute == formFlags);
                        //                     if (constraint == null)
                        //                     {
                        //                         constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.FormNeedleData);
                        //                     }

                        //                     constraint.SelectedItem = item;
                        //                     constraint = null;
                        //                 }
                        //             }
                        //         }
                        //     }

                        //     // A region host also selects a step mark for the module type. This is
                        //     // independent of the flags above, which already nulled constraint, so
                        //     // it may create yet another constraint.
                        //     if (dataRow.ModuleRegionHost != null)
                        //     {
                        //         UnionKeKeyOrId unionKeyOrIdToSelect = GetUnionKeyOrIdToSelect(dataRow);
                        //         IPatternProjectDataViewModel patternProjectDataViewModel = ParentViewModel.PatternProjectDataViewModel;
                        //         // Select here Step mark flags
                        //         if (patternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(unionKeyOrIdToSelect) is IModuleViewModelBase engineKnittingElementMetaBaseViewModelBase)
                        //         {
                        //             IModuleData? sourceKe = null;

                        //             IModuleData ke = engineKnittingElementMetaBaseViewModelBase.ModuleData;
                        //             // Modules from the database are resolved through the
                        //             // repository provider. A missing repository item leaves
                        //             // sourceKe null, and the key stays as computed.
                        //             if (engineKnittingElementMetaBaseViewModelBase.ModuleData.MetaData.IsFromDb)
                        //             {
                        //                 IRepositoryModule? repoItem = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(ke.Id) as IRepositoryModule;

                        //                 if (repoItem != null)
                        //                 {
                        //                     sourceKe = repoItem.ModuleData;
                        //                 }
                        //             }
                        //             else
                        //             {
                        //                 sourceKe = ke;
                        //             }

                        //             // If source module data is not null
                        //             if (sourceKe != null)
                        //             {
                        //                 // The region host is found by the source module Id.
                        //                 // Without one, the key from GetUnionKeyOrIdToSelect is
                        //                 // kept.
                        //                 IModuleRegionHost? region = patternProjectDataViewModel.
                        //                     ModuleCollectionViewModel.ModuleCollection.ModuleRegionHosts.
                        //                     FirstOrDefault(a=>a.Id == sourceKe.Id);

                        //                 if (region != null)
                        //                 {
                        //                     IModuleData regionModuleData = region.Module;
                        //                     // The active regionized module supplies the mirror
                        //                     // side, the layer and the technology. The method is
                        //                     // assumed to return non-null.
                        //                     IRegionizedModuleData regionizedModuleData = region.GetActiveRegionizedModule();

                        //                     KeKey16 key = regionizedModuleData.Key;
                        //                     MirrorKind side = key.MirrorKind;
                        //                     key = regionizedModuleData.Key;
                        //                     KwLayer layer = key.KnittingLayer;
                        //                     key = regionizedModuleData.Key;
                        //                     KnittingTechnology tech = key.KnittingTechnology;

                        //                     // If we have a knitwear 
                        //                     if (sourceKe.StateData.IsStateKw)
                        //                     {
                        //                         unionKeyOrIdToSelect = new UnionKeKeyOrId(new Key16(regionModuleData.Key.Key), layer, side);
                        //                     }
                        //                     else
                        //                     {
                        //                         unionKeyOrIdToSelect =  new UnionKeKeyOrId(new Key16(regionModuleData.Key.Key), tech, side);
                        //                     }
                        //                 }
                        //             }
                                    
                        //             StepMarkItemViewModel? itemToSelect = null;

                        //             // Only these module types map to a step mark. Any other type
                        //             // selects nothing.
                        //             switch (engineKnittingElementMetaBaseViewModelBase.ModuleType)
                        //             {
                        //                 case ModuleTypes.NarrowingFormModule:
                        //                     itemToSelect = tmp.Items.FirstOrDefault(itm => itm.StepMarkType == StepMarkType.Narrowing);
                        //                     break;
                        //                 case ModuleTypes.MultiNarrowingFormModule:
                        //                     itemToSelect = tmp.Items.FirstOrDefault(itm => itm.StepMarkType == StepMarkType.MultiNarrowing);
                        //                     break;
                        //                 case ModuleTypes.WideningFormModule:
                        //                     itemToSelect = tmp.Items.FirstOrDefault(itm => itm.StepMarkType == StepMarkType.Widening);
                        //                     break;
                        //                 case ModuleTypes.MultiWideningFormModule:
                        //                     itemToSelect = tmp.Items.FirstOrDefault(itm => itm.StepMarkType == StepMarkType.MultiWidening);
                        //                     break;
                        //                 case ModuleTypes.BindOffFormModule:
                        //                     itemToSelect = tmp.Items.FirstOrDefault(itm => itm.StepMarkType == StepMarkType.BindOff);
                        //                     break;
                        //             }

                        //             if (itemToSelect != null)
                        //             {
                        //                 itemToSelect.UnionKeyOrId = unionKeyOrIdToSelect;

                        //                 // The shape details are decoded from the unmasked form
                        //                 // flags, including the bits masked off above. Bind off
                        //                 // sets no shape values.
                        //                 switch (engineKnittingElementMetaBaseViewModelBase.ModuleType)
                        //                 {
                        //                     case ModuleTypes.NarrowingFormModule:
                        //                     case ModuleTypes.MultiNarrowingFormModule:
                        //                         itemToSelect.ShapeNarrowingLook = FormFlagsEncoder.GetNarrowingLook(dataRow.FormFlags);
                        //                         itemToSelect.ShapeOverlapWidthNarrowing = FormFlagsEncoder.GetNarrowingOverlapWidth(dataRow.FormFlags);
                        //                         itemToSelect.ShapeSteppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(dataRow.FormFlags);
                        //                         break;
                        //                     case ModuleTypes.WideningFormModule:
                        //                     case ModuleTypes.MultiWideningFormModule:
                        //                         itemToSelect.ShapeOverlapWidthWidening = FormFlagsEncoder.GetWideningOverlapWidth(dataRow.FormFlags);
                        //                         itemToSelect.ShapeSteppingDirection = FormFlagsEncoder.GetWideningSteppingDirection(dataRow.FormFlags);
                        //                         break;
                        //                 }
                                        
                        //                 if (constraint == null)
                        //                 {
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.FormNeedleData);
                        //                 }

                        //                 constraint.SelectedItem = itemToSelect;
                        //             }
                        //         }
                        //     }

                        //     break;
                        // other version: case DrawingAttributeKind.SystemModificationNeedleData:
                        // {
                        //     SystemModificationRepositoryViewModel? tmpA = category.Repository as SystemModificationRepositoryViewModel;
                        //     if (tmpA != null)
                        //     {
                        //         IDrawingAttributeSystemModificationNeedleData sourceValue = (IDrawingAttributeSystemModificationNeedleData)value;
                        //         // The front and rear modifications are selected separately. Front
                        //         // uses the found constraint, and rear gets a new one only if front
                        //         // used it up.
                        //         if (sourceValue.Front != SystemModificationKind.None)
                        //         {
                        //             // Front is matched by the first tuple element and rear by the
                        //             // second, so the two lookups can pick different items.
                        //             SystemModificationRepositoryItemViewModel? item =
                        //                 tmpA.Items.FirstOrDefault(itm => ((IStaticRepositoryItem<(SystemModificationKind, SystemModificationKind)>)itm.SystemModificationItemViewModel).Value.Item1 == sourceValue.Front);
                        //             if (item != null)
                        //             {
                        //                 constraint.SelectedItem = item;
                        //                 constraint = null;
                        //             }
                        //         }

                        //         if (sourceValue.Rear != SystemModificationKind.None)
                        //         {
                        //             SystemModificationRepositoryItemViewModel? item = tmpA.Items.FirstOrDefault(itm => ((IStaticRepositoryItem<(SystemModificationKind, SystemModificationKind)>)itm.SystemModificationItemViewModel).Value.Item2 == sourceValue.Rear);
                        //             if (item != null)
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.SystemModificationNeedleData);
                        //                 }

                        //                 constraint.SelectedItem = item;
                        //             }
                        //         }
                        //     }

                        //     break;
                        // }
                        // other version: case DrawingAttributeKind.RowRangeMarkUserData:
                        // {
                        //     if (category.Repository is ITableRowRangeMarkViewModel tableRowRangeMarkViewModel)
                        //     {
                        //         // Table can have multiple references, so select from list
                        //         IEnumerable<Key16>? values = null;

                        //         // There are three accepted forms: control data keys, a list of
                        //         // references, or a single reference. The later checks do not
                        //         // override the earlier ones, since a value matches only one of
                        //         // these types.
                        //         if (value is IControlDataRowRangeMarks controlData)
                        //         {
                        //             values = controlData.Keys;
                        //         }

                        //         if (value is List<ITableItemRefRowRangeMark> tableItemRowRangeMarks)
                        //         {
                        //             values = tableItemRowRangeMarks.Select(itm => itm.Key);
                        //         }

                        //         if (value is ITableItemRefRowRangeMark tableItemRowRangeMark)
                        //         {
                        //             values = [tableItemRowRangeMark.Key];
                        //         }

                        //         if (values != null)
                        //         {
                        //             foreach (Key16 key in values)
                        //             {
                        //                 if (constraint == null)
                        //                 {
                        //                     // Each matched key gets its own constraint in the
                        //                     // multi-usage scheme. An unmatched key after a match
                        //                     // still creates an empty constraint.
                        //                     constraint = CreateNewMultiUsageConstraint(DrawingAttributeKind.RowRangeMarkUserData);
                        //                 }

                        //                 ITableItemRowRangeMarkViewModel? itemRowRangeMarkViewModel = tableRowRangeMarkViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key));
                        //                 if (itemRowRangeMarkViewModel != null)
                        //                 {
                        //                     constraint.SelectedItem = itemRowRangeMarkViewModel;
                        //                     constraint = null;
                        //                 }
                        //             }
                        //         }
                        //     }

                        //     break;
                        // }
                    }
                }
            }
        }
    }
}
