/*
 * Fills a caller-supplied list with bindable items for one search-or-replace category, then points
 * Repository at the data source those items came from. Table-backed categories (racking
 * correction, cycle, column cycle) add the repository's live Items and subscribe
 * OnRepositoryChanged to that collection. Control-data categories add the items returned by
 * CreateNewEditableItems and attach no change handler. Module arrangement wraps each collection
 * element in a search-and-replace view model and raises IsKnittingArrangeElement. Every Init
 * method overwrites Repository, so after several calls only the last one's source remains.
 */
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
{
    /// <summary>
    /// Adds the racking-correction table's current rows directly to the list, so the list holds the
    /// same item objects the table holds.
    /// </summary>
    private void InitRackingCorrection(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.TableRackingCorrectionViewModel;
        foreach (var item in repository.Items) list.Add(item);
        // Removing the handler before adding it keeps a single subscription when this method runs
        // again for the same table. Without the removal, each repeated call would add another
        // OnRepositoryChanged handler and the handler would fire several times per change.
        repository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        repository.Items.AddCollectionChanged(OnRepositoryChanged);
        // Repository is assigned only after the list is filled and the handler is attached.
        Repository = repository;
    }

    /// <summary>
    /// Unlike the table-backed categories, the items come from CreateNewEditableItems rather than a
    /// live collection, so no change handler is attached here.
    /// </summary>
    private void InitRackingAdditionalRearValue(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataRackingAdditionalRearValueViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitRackingAdditionalFrontValue(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataRackingAdditionalFrontValueViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    /// <summary>
    /// Builds the racking rear value list, wrapping each accepted value in
    /// ControlDataItemRackingRearValueViewModel instead of adding the raw item.
    /// </summary>
    private void InitRackingRearValue(ICollection<IRepositoryBindingBase> list)
    {
        var rackingRearValue = PatternProjectDataViewModel.ControlDataRackingRearValueViewModel;
        var forRacking = false /* other version: ParentViewModel.SearchTargetStateData.StateKind == StateKind.Racking */;
        foreach (var rearValue in rackingRearValue.CreateNewEditableItems())
            if (forRacking)
            {
                list.Add(new ControlDataItemRackingRearValueViewModel(rearValue));
            }
            else
            {
                if (false /* other version: rearValue.RackingRelationInstruction == RackingRelation.Negativ */
                    && rearValue.RackingMaxInstruction == RackingMax.Off)
                    list.Add(new ControlDataItemRackingRearValueViewModel(rearValue));
            }

        // The unknown entry is appended after the loop, so it is added exactly once and is always
        // the last element, even when no rear value passed the checks above.
        list.Add(new IsUnknownSearchAndReplaceItemViewModel());
        // Repository is the rear value view model itself, not the wrapper items placed in the
        // list.
        Repository = rackingRearValue;
    }

    /// <summary>
    /// Each editable presser foot item is added to the list unchanged.
    /// </summary>
    private void InitPresserFootW(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataPresserFootWViewModel;
        foreach (var item in repository.CreateNewEditableItems())
        {
            // other version: item.PresserFootTypeKind = PresserFootTypeKind.LiftRelativeTo;
            // other version: item.PresserFootSystemSide = PresserFootSystemSide.Normal;
            list.Add(item);
        }

        Repository = repository;
    }

    /// <summary>
    /// Machine stop and the control-data categories that follow share the same pattern: fresh
    /// editable items in, the matching view model stored as Repository.
    /// </summary>
    private void InitMachineStop(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataMachineStopViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitMachineSlow(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataMachineSlowViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitSeparateKnitAndTransfer(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataSeparateKnitAndTransferViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    /// <summary>
    /// Each module arrangement element is wrapped in
    /// SearchAndReplaceKnittingArrangeElementItemViewModel, so the list holds wrappers rather than
    /// the collection's own elements.
    /// </summary>
    private void InitModuleArrangement(ICollection<IRepositoryBindingBase> list)
    {
        foreach (var item in PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection)
            list.Add(new SearchAndReplaceKnittingArrangeElementItemViewModel(item));

        // The handler is attached to the collection itself, while Repository below is the owning
        // collection view model.
        PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.AddCollectionChanged(OnRepositoryChanged);
        Repository = PatternProjectDataViewModel.ModuleArrangementCollectionViewModel;
        // Marks the category's items as knitting arrange element wrappers; no other method in this
        // file sets this flag.
        IsKnittingArrangeElement = true;
    }

    private void InitLockRearrangeRow(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataLockRearrangeRowViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitKnittingSystem(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataKnittingSystemViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitKwLayers(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataKwLayerViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitKnittingOut(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataKnittingOutViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitKnittingInRacking(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataKnittingInRackingViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitIntarsiaBinding(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataIntarsiaBindingViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitSystemFunction(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataSystemFunctionViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitLockBorderFixation(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataLockBorderFixationViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitHoldDownRear(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataHoldDownRearViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    private void InitHoldDownFront(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataHoldDownFrontViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    /// <summary>
    /// Same live-table pattern as racking correction: the cycle table's Items are added directly
    /// and the handler is re-attached so that it stays subscribed only once.
    /// </summary>
    private void InitCycle(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.TableCycleViewModel;
        foreach (var item in repository.Items) list.Add(item);
        repository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        repository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = repository;
    }

    /// <summary>
    /// Mirrors InitCycle for the column cycle table, removing and then re-adding
    /// OnRepositoryChanged so repeated calls leave one subscription.
    /// </summary>
    private void InitColumnCycle(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.TableColumnCycleViewModel;
        foreach (var item in repository.Items) list.Add(item);
        repository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        repository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = repository;
    }


    /// <summary>
    /// Comb items come from CreateNewEditableItems; nothing here listens for later changes to the
    /// comb data.
    /// </summary>
    private void InitComb(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataCombViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }

    /// <summary>
    /// Collection chamber monitoring follows the control-data pattern, and its view model replaces
    /// whatever Repository held before.
    /// </summary>
    private void InitCollectionChamberMonitoring(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataCollectionChamberMonitoringViewModel;
        foreach (var item in repository.CreateNewEditableItems()) list.Add(item);
        Repository = repository;
    }
}
