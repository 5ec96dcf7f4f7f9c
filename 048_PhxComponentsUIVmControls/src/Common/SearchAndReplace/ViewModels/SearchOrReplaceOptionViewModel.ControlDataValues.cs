using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Ycs;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.BasicControlData.Repositories;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
{
    public IControlDataBase GetControlDataFromValue(ControlDataKind controlDataKind, IRepositoryBindingBase selectedItem)
    {
        // Default, unknown and remove items are checked before the kind, so they win for every
        // data kind, including kinds the switch does not handle.
        if (selectedItem is DefaultSearchAndReplaceItemViewModel)
        {
            return GetDefaultControlData(controlDataKind);
        }

        if (selectedItem is IsUnknownSearchAndReplaceItemViewModel)
        {
            return GetIsUnknownControlData(controlDataKind);
        }

        if (selectedItem is RemoveSearchAndReplaceItemViewModel)
        {
            return RemoveSearchAndReplaceItemViewModel.GetEmptyControlData(controlDataKind);
        }

        // Each case resolves a new instance from the dependency injection factory and fills only
        // the key or fields the selection supplies.
        switch (controlDataKind)
        {
            case ControlDataKind.Ycs:
            // other version: case ControlDataKind.YarnFeed:
            // other version: case ControlDataKind.NostFeed:
            // other version: case ControlDataKind.EgFeed:
            // other version: case ControlDataKind.LayerFeed:
            // other version: case ControlDataKind.HlFeed:
            // other version: case ControlDataKind.SwFeed:
            // other version: case ControlDataKind.RackingOutCorrection:
            // other version: case ControlDataKind.Cr:
            // other version: case ControlDataKind.Yri:
            // other version: case ControlDataKind.Yai:
            // other version: case ControlDataKind.NfbInsert:
            // other version: case ControlDataKind.Nufi:
            // other version: case ControlDataKind.OpenCloseFunc:
            // other version: case ControlDataKind.LayFunc:
            // other version: case ControlDataKind.BasicKnitSequence:
            // other version: case ControlDataKind.S04:
            // other version: case ControlDataKind.S05:
            // other version: case ControlDataKind.S06:
            // other version: case ControlDataKind.S07:
            // other version: case ControlDataKind.S10:
            // other version: case ControlDataKind.S11:
            // other version: case ControlDataKind.S12:
            // other version: case ControlDataKind.S17:
            // other version: case ControlDataKind.S18:
            // other version: case ControlDataKind.S26:
            // other version: case ControlDataKind.S27:
            // other version: case ControlDataKind.S46:
            // other version: case ControlDataKind.S47:
            // other version: case ControlDataKind.S48:
            // other version: case ControlDataKind.S49:
            // other version: case ControlDataKind.S50:
            // other version: case ControlDataKind.S51:
            // other version: case ControlDataKind.S58:
            // other version: case ControlDataKind.S59:
            // other version: case ControlDataKind.S60:
            // other version: case ControlDataKind.Doppelbettfang:
            // other version: case ControlDataKind.Grippertuch:
                // These kinds expect the repository item to carry its control data; any other item
                // yields null.
                return (IControlDataBase?)(selectedItem as IControlDataRepositoryItem<IControlDataBaseRw>)?.ControlData;

            // other version: case ControlDataKind.YcGroupElement:
                // Builds a one-element yarn carrier group holding a new carrier with only the
                // chosen color key; any other item type falls through to the final null.
            //     if (selectedItem is YcsItemViewModel searchAndReplaceItemViewModel)
            //     {
            //         var item = (IControlDataYcsRw)DependencyInjectionFactory.GetInstance<IControlDataYcsRw>();
            //         var data = ((IControlDataYcRw)item.CreateYc());
            //         data.YcColorKey = searchAndReplaceItemViewModel.InnerTableItemColorViewModel.Key;
            //         item.Add(data);
            //         return (IControlDataBase)item;
            //     }
            //     break;

            // other version: case ControlDataKind.TransferAuto:
            // other version: case ControlDataKind.RackingOut:
            // other version: case ControlDataKind.S53:
            //     {
            //         var item = (IControlDataRackingCorrectionRw)DependencyInjectionFactory.GetInstance<IControlDataRackingCorrectionRw>();
            //         item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
            //         return (IControlDataBase)item;
            //     }
            // other version: case ControlDataKind.SwingCountFront:
            //     {
            //         var item = (IControlDataStitchLengthFrontRw)DependencyInjectionFactory.GetInstance<IControlDataStitchLengthFrontRw>();
            //         item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
            //         return (IControlDataBase)item;
            //     }

            // other version: case ControlDataKind.SwingCountRear:
            //     {
            //         var item = (IControlDataStitchLengthRearRw)DependencyInjectionFactory.GetInstance<IControlDataStitchLengthRearRw>();
            //         item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
            //         return (IControlDataBase)item;
            //     }

            // other version: case ControlDataKind.SwingCountSecondFront:
            //     {
            //         // The second-front interface is set through the front interface, so SetKey is
            //         // the front variant's.
            //         var item = (IControlDataStitchLengthSecondFrontRw)DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondFrontRw>();
            //         ((IControlDataStitchLengthFrontRw)item).SetKey(GetKeyFromTableRepositoryItem(selectedItem));
            //         return (IControlDataBase)item;
            //     }
            // other version: case ControlDataKind.SwingCountSecondRear:
            //     {
            //         // The second-rear interface is set through the rear interface, so SetKey is
            //         // the rear variant's.
            //         var item = (IControlDataStitchLengthSecondRearRw)DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondRearRw>();
            //         ((IControlDataStitchLengthRearRw)item).SetKey(GetKeyFromTableRepositoryItem(selectedItem));
            //         return (IControlDataBase)item;
            //     }
            case ControlDataKind.CarriageSpeed:
                {
                    var item = (IControlDataCarriageSpeedRw)DependencyInjectionFactory.GetInstance<IControlDataCarriageSpeedRw>();
                    item.SetKey(GetKeyFromTableRefItem(selectedItem));
                    return (IControlDataBase)item;
                }
            case ControlDataKind.PresserFootCorrection:
                {
                    var item = (IControlDataPresserFootCorrectionRw)DependencyInjectionFactory.GetInstance<IControlDataPresserFootCorrectionRw>();
                    item.SetKey(GetKeyFromTableRefItem(selectedItem));
                    return (IControlDataBase)item;
                }

            case ControlDataKind.TakeDownMain:
            {
                var item = (IControlDataTakeDownMainRw)DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>();
                // The take-down additional view model supplies its own control data; the freshly
                // resolved instance is then discarded.
                if (selectedItem is IControlDataItemTakeDownMainAdditionalViewModel takeDownMainAdditionalViewModel)
                {
                    return (IControlDataBase)takeDownMainAdditionalViewModel.ControlData;
                }

                item.SetKeyOrValue(GetKeyFromTableRefItem(selectedItem).Key);
                return (IControlDataBase)item;
            }
            // other version: case ControlDataKind.TakeDownAuxiliaryYarn:
            //     {
            //         var item = (IControlDataTakeDownAuxiliaryRw)DependencyInjectionFactory.GetInstance<IControlDataTakeDownAuxiliaryRw>();
            //         item.SetKey(GetKeyFromTableRefItem(selectedItem));
            //         return (IControlDataBase)item;
            //     }

            case ControlDataKind.Yci:
                {
                    var item = (IControlDataYciRw)DependencyInjectionFactory.GetInstance<IControlDataYciRw>();
                    item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
                    return (IControlDataBase)item;
                }

            case ControlDataKind.Ydi:
                {
                    var item = (IControlDataYdiRw)DependencyInjectionFactory.GetInstance<IControlDataYdiRw>();
                    item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
                    return (IControlDataBase)item;
                }

            case ControlDataKind.Ypi:
            {
                var item = (IControlDataYpiRw)DependencyInjectionFactory.GetInstance<IControlDataYpiRw>();
                // The Ypi instruction is written to the fresh instance, but the additional view
                // model's control data is what is returned, so that instruction does not reach the
                // result.
                if (selectedItem is IControlDataItemYpiAdditionalViewModel ypiAdditionalViewModel)
                {
                    if (ypiAdditionalViewModel.YpiInstructionKind is not null)
                    {
                        item.SetYpiInstruction(ypiAdditionalViewModel.YpiInstructionKind.Value);
                    }
                    return (IControlDataBase)ypiAdditionalViewModel.ControlData;
                }

                // A plain table item is always searched with the Set instruction.
                // other version: item.SetYpiInstruction(YpiInstructionKind.Set);
                item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
                return (IControlDataBase)item;
            }

            case ControlDataKind.ReclaimingFront:
                {
                    var item = (IControlDataReclaimingFrontRw)DependencyInjectionFactory.GetInstance<IControlDataReclaimingFrontRw>();
                    item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
                    return (IControlDataBase)item;
                }
            case ControlDataKind.ReclaimingRear:
                {
                    var item = (IControlDataReclaimingRearRw)DependencyInjectionFactory.GetInstance<IControlDataReclaimingRearRw>();
                    item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
                    return (IControlDataBase)item;
                }
            case ControlDataKind.SintralFunction:
                {
                    var item = (IControlDataSintralFunctionRw)DependencyInjectionFactory.GetInstance<IControlDataSintralFunctionRw>();
                    item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
                    return (IControlDataBase)item;
                }
            case ControlDataKind.CA:
            {
                var controlDataItemArrangeViewModel = selectedItem as SearchAndReplaceColorArrangeElementItemViewModel;
                var item = (IControlDataCARw)DependencyInjectionFactory.GetInstance<IControlDataCARw>();
                // A selected item of another type leaves the Ca data without a key instead of
                // throwing.
                if (controlDataItemArrangeViewModel is not null)
                {
                    item.SetKey(controlDataItemArrangeViewModel.GetKey16());
                }
                return (IControlDataBase)item;
            }
            case ControlDataKind.MA:
            {
                var controlDataItemArrangeViewModel = selectedItem as SearchAndReplaceKnittingArrangeElementItemViewModel;
                var item = (IControlDataMaRw)DependencyInjectionFactory.GetInstance<IControlDataMaRw>();
                if (controlDataItemArrangeViewModel is not null)
                {
                    item.SetKey(controlDataItemArrangeViewModel.GetKey16());
                }
                return (IControlDataBase)item;
            }

            case ControlDataKind.Cycles:
                {
                    var item = (IControlDataCyclesRw)DependencyInjectionFactory.GetInstance<IControlDataCyclesRw>();
                    // Cycles, column cycles, row range marks and Sintral print ignore selectedItem
                    // and collect one key from each constraint that has both a category and an
                    // item with the matching drawing attribute; with none matching, an empty
                    // container is returned.
                    foreach (var searchConstraint in ControlDataConstraints.Where(itm => itm.SelectedCategoryViewModel is not null && itm.SelectedItem is not null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.F */))
                    {
                        item.Add(GetKeyFromTableRefItem(searchConstraint.SelectedItem));
                    }

                    return (IControlDataBase)item;
                }

            case ControlDataKind.ColumnCycles:
                {
                    var item = (IControlDataColumnCyclesRw)DependencyInjectionFactory.GetInstance<IControlDataColumnCyclesRw>();
                    foreach (var searchConstraint in ControlDataConstraints.Where(itm => itm.SelectedCategoryViewModel is not null && itm.SelectedItem is not null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.Ff */))
                    {
                        item.Add(GetKeyFromTableRefItem(searchConstraint.SelectedItem));
                    }

                    return (IControlDataBase)item;
                }

            case ControlDataKind.RowRangeMarks:
                {
                    var item = (IControlDataRowRangeMarksRw)DependencyInjectionFactory.GetInstance<IControlDataRowRangeMarksRw>();
                    foreach (var searchConstraint in ControlDataConstraints.Where(itm => itm.SelectedCategoryViewModel is not null && itm.SelectedItem is not null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.Y */))
                    {
                        item.Add(GetKeyFromTableRepositoryItem(searchConstraint.SelectedItem));
                    }

                    return (IControlDataBase)item;
                }

            case ControlDataKind.SintralPrint:
                {
                    var item = (IControlDataSintralPrintRw)DependencyInjectionFactory.GetInstance<IControlDataSintralPrintRw>();
                    foreach (var searchConstraint in ControlDataConstraints.Where(itm => itm.SelectedCategoryViewModel is not null && itm.SelectedItem is not null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.O */))
                    {
                        item.Add(GetKeyFromTableRefItem(searchConstraint.SelectedItem));
                    }

                    return (IControlDataBase)item;
                }
            // other version: case ControlDataKind.Cayco:
            // {
            //     var item = (IControlDataCheckAreaYcOffsetRw)DependencyInjectionFactory.GetInstance<IControlDataCheckAreaYcOffsetRw>();
            //     foreach (var searchConstraint in ControlDataConstraints.Where(itm => itm.SelectedCategoryViewModel is not null && itm.SelectedItem is not null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.Fta */))
            //     {
            //         // Only Fta constraints whose item carries a check-area offset selector are
            //         // added; other items under the same attribute are ignored.
            //         if (searchConstraint.SelectedItem is IControlDataItemCheckAreaYcOffsetViewModel checkAreaOffset)
            //         {
            //             item.Add(new CheckAreaYcOffsetData(checkAreaOffset.SelectorValue.CheckAreaYcOffsetKind, checkAreaOffset.SelectorValue.OffsetNeedles));
            //         }
            //     }
 
            //     // Unlike the other multi-constraint kinds, the Cayco search constraints are
            //     // removed once their offsets have been read, so building this value a second time
            //     // finds none of them.
            //     RemoveSearchConstraintControlData(ControlDataKind.Cayco);
 
            //     return (IControlDataBase)item;
            // }
            // other version: case ControlDataKind.FournisseurFunction:
            //     {
            //         var item = (IControlDataFournisseurRw)DependencyInjectionFactory.GetInstance<IControlDataFournisseurRw>();
            //         if (selectedItem is IControlDataItemFournisseurAdditionalViewModel controlDataItemFournisseurAdditionalViewModel)
            //         {
            //             // For the All instruction the calculated type and group must both have
            //             // values, and the view model's own selection is overwritten with them
            //             // before its control data is returned.
            //             if (false /* other version: controlDataItemFournisseurAdditionalViewModel.Instruction == FournisseurInstructionKind.All */)
            //             {
            //                 controlDataItemFournisseurAdditionalViewModel.SetCal(controlDataItemFournisseurAdditionalViewModel.CalFournisseurType!.Value, controlDataItemFournisseurAdditionalViewModel.CalFournisseurGroup!.Value);
            //                 controlDataItemFournisseurAdditionalViewModel.SelectedFournisseurTypeKind = controlDataItemFournisseurAdditionalViewModel.CalFournisseurType.Value;
            //                 controlDataItemFournisseurAdditionalViewModel.SelectedFournisseurGroupValue = controlDataItemFournisseurAdditionalViewModel.CalFournisseurGroup.Value;
            //             }

            //             return controlDataItemFournisseurAdditionalViewModel.ControlData;
            //         }

            //         item.SetKey(GetKeyFromTableRepositoryItem(selectedItem));
            //         return (IControlDataBase)item;
            //     }
            case ControlDataKind.YcPreset:
            {
                var item = (IControlDataYcPresetRw)DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
                // Every qualifying Yp constraint writes into the same preset, so a later
                // constraint overwrites a field an earlier one set, and only fields with a value
                // are copied.
                foreach (var searchConstraint in ControlDataConstraints.Where(itm => itm.SelectedCategoryViewModel is not null && itm.SelectedItem is not null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.Yp */))
                {
                    // Only presets from the yarn carrier preset repository contribute; other
                    // repositories sharing the Yp attribute are skipped.
                    if (searchConstraint.SelectedCategoryViewModel!.Repository is not YarnCarrierPresetRepository)
                    {
                        continue;
                    }

                    var yarnCarrierPresetItem = searchConstraint.SelectedItem as IControlDataItemYcPresetViewModel;
                    // Auto and transparent presets, and items that are not preset view models, add
                    // nothing, so the result can stay an empty preset when every matching
                    // constraint is skipped.
                    if (yarnCarrierPresetItem is not { IsAuto: false, IsTransparent: false })
                    {
                        continue;
                    }

                    if (yarnCarrierPresetItem.IsSwing is not null)
                    {
                        item.IsSwing = yarnCarrierPresetItem.IsSwing;
                    }

                    if (yarnCarrierPresetItem.IsExcludeFromCombining is not null)
                    {
                        item.IsExcludeFromCombining = yarnCarrierPresetItem.IsExcludeFromCombining;
                    }

                    // A clamp instruction of zero is treated like no instruction; when one is set,
                    // ClampOffsetRows is required to have a value or the null-forgiving access
                    // throws.
                    if (yarnCarrierPresetItem.ClampInstruction is not null and not 0)
                    {
                        item.SetClampInstruction(yarnCarrierPresetItem.ClampInstruction.Value);
                        item.SetClampOffsetRows(yarnCarrierPresetItem.ClampOffsetRows!.Value);
                    }

                    // An open instruction also writes ClampOffsetRows, so with both instructions
                    // set the clamp offset is applied twice from the same source value.
                    if (yarnCarrierPresetItem.ClampOpenInstruction is not null and not 0)
                    {
                        item.SetClampOffsetRows(yarnCarrierPresetItem.ClampOffsetRows!.Value);
                        item.SetClampOpenInstruction(yarnCarrierPresetItem.ClampOpenInstruction!.Value);
                        item.SetClampOpenOffsetRows(yarnCarrierPresetItem.ClampOpenOffsetRows!.Value);
                    }

                    // A border position requires its needle offset to have a value as well.
                    if (yarnCarrierPresetItem.YcBorderPos is not null)
                    {
                        item.SetYcBorderPos(yarnCarrierPresetItem.YcBorderPos!.Value);
                        item.SetYcBorderPosOffsetNeedle(yarnCarrierPresetItem.YcBorderPosOffsetNeedle!.Value);
                    }
                }

                return (IControlDataBase)item;
            }
        }

        // Kinds not listed in the switch, and a yarn carrier group item of the wrong type, return
        // null.
        return null;
    }

    /// <summary>
    /// Delegates unchanged to GetKeyFromTableRefItem; both names accept any table reference item.
    /// </summary>
    private static Key16 GetKeyFromTableRepositoryItem(IRepositoryBindingBase item)
    {
        return GetKeyFromTableRefItem(item);
    }

    private static Key16 GetKeyFromTableRefItem(IRepositoryBindingBase item)
    {
        if (item is ITableItemRefBaseViewModel tableRepositoryItem)
        {
            return tableRepositoryItem.Key;
        }

        // Throws for any item that is not a table reference item, so callers must pass one for
        // kinds that need a key.
        throw new Exception("Not a ITableRepositoryItem");
    }

    private void OnAddControlConstraintCommandExecute()
    {
        AddConstraint(false);
    }

    private void OnAddNeedleConstraintCommandExecute()
    {
        AddConstraint(true);
    }

    /// <summary>
    /// Besides answering CanExecute, this sets the matching visibility flag and raises its change
    /// notification, so the flag only refreshes when the command re-queries.
    /// </summary>
    private bool OnDeleteConstraintCommandCanExecute(SearchOrReplaceConstraintViewModel searchConstraint)
    {
        if (searchConstraint.IsNeedleData)
        {
            // Deletion is allowed while more than one constraint exists, or while the single
            // remaining one still has a category or an item, so a filled last row can be cleared
            // but a blank last row cannot.
            ShowDeleteConstraint = NeedleDataConstraints.Count > 1 || NeedleDataConstraints.Any(itm => itm.SelectedItem is not null || itm.SelectedCategoryViewModel is not null);
            OnPropertyChanged(() => ShowDeleteConstraint);
            return NeedleDataConstraints.Count > 1 || NeedleDataConstraints.Any(itm => itm.SelectedItem is not null || itm.SelectedCategoryViewModel is not null);
        }

        ShowDeleteControlDataConstraint = ControlDataConstraints.Count > 1 || ControlDataConstraints.Any(itm => itm.SelectedItem is not null || itm.SelectedCategoryViewModel is not null);
        OnPropertyChanged(() => ShowDeleteControlDataConstraint);
        return ControlDataConstraints.Count > 1 || ControlDataConstraints.Any(itm => itm.SelectedItem is not null || itm.SelectedCategoryViewModel is not null);
    }

    private void OnRemoveConstraintCommandExecute(SearchOrReplaceConstraintViewModel searchConstraint)
    {
        // The selection is cleared and the constraint cleaned up before it leaves its list, so
        // handlers attached to the selection still see it as a member.
        searchConstraint.SelectedItem = default;
        searchConstraint.Cleanup();
        if (searchConstraint.IsNeedleData)
        {
            NeedleDataConstraints.Remove(searchConstraint);
        }
        else
        {
            ControlDataConstraints.Remove(searchConstraint);
        }

        // A category that allows only one use is returned to the available list, at most once, so
        // another constraint can pick it again.
        if (searchConstraint.SelectedCategoryViewModel is not null && searchConstraint.SelectedCategoryViewModel.DoSupportMultiusage is false)
        {
            if (!availableCategories.Contains(searchConstraint.SelectedCategoryViewModel))
            {
                availableCategories.Add(searchConstraint.SelectedCategoryViewModel);
            }

            SyncAvailableCategories();
        }

        // Each list always keeps at least one constraint; removing the last one adds a fresh blank
        // one of the same kind.
        if (ControlDataConstraints.Count == 0 && !searchConstraint.IsNeedleData)
        {
            AddConstraint(false);
        }

        if (NeedleDataConstraints.Count == 0 && searchConstraint.IsNeedleData)
        {
            AddConstraint(true);
        }

        // Runs last so the dependencies are rebuilt from the final lists, including any blank
        // constraint just added.
        UpdateRepositoryDependencies();
    }

    private static  bool OnMoveConstraintCanExecuteCommand(SearchOrReplaceConstraintViewModel searchConstraint)
    {
        return searchConstraint.IsMoveAble;
    }
}
