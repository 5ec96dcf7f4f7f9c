/*
 * Builds the context menu entry lists that the control data area offers for each control data
 * kind. Most methods read a repository from DrawingViewViewModelBase.PatternProjectDataViewModel,
 * cast it to IControlDataRepository with its item and Rw types, ask it for fresh editable items,
 * and pass them to CreateContextMenuOfControlDataRepositoryItems, sometimes with a setter and
 * getter pair for one numeric value. The TransferMultiSystem and YcPreset methods assemble their
 * lists themselves: value items, separators, then the transparent, default and delete entries.
 * They store the result in controlDataKindContextMenuItemsCache, replacing any list already held
 * for that kind.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.Base;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.BaseContainers;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.YcPreset;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

public partial class CdAreaContextMenuManager : ICleanup
{
    #region Context menu item creation for specific control data item kinds

    private void CreateContextMenuStroke()
    {
        // Stroke items carry no editable number, so only the kind and the new editable items from
        // the stroke repository are passed to the generic helper.
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemStrokeViewModel>(ControlDataKind.Stroke,
            ((IControlDataRepository<IControlDataItemStrokeViewModel, IControlDataStrokeRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataStrokeViewModel)
            .CreateNewEditableItems());

    }


    /// <summary>
    /// Uses the same pattern as the stroke menu but reads the fabric sensor repository, and passes
    /// no value delegates.
    /// </summary>
    private void CreateContextMenuTakeDownFabricSensor()
    {
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemTakeDownFabricSensorViewModel>(ControlDataKind.TakeDownFabricSensor, ((IControlDataRepository<IControlDataItemTakeDownFabricSensorViewModel, IControlDataTakeDownFabricSensorRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTakeDownFabricSensorViewModel).CreateNewEditableItems());
    }


    private void CreateContextMenuTakeDownMainOpen()
    {
        // The setter turns the incoming object into text and parses it as a byte, so "12" sets
        // ClosingDelayTime to 12. "300" throws OverflowException, non-numeric text throws
        // FormatException, and a null value fails at ToString. The getter returns the current
        // ClosingDelayTime so the menu can show it.
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemTakeDownMainOpenViewModel>(ControlDataKind.TakeDownMainOpen, ((IControlDataRepository<IControlDataItemTakeDownMainOpenViewModel, IControlDataTakeDownMainOpenRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTakeDownMainOpenViewModel).CreateNewEditableItems(), (vmItem, value) => ((IControlDataItemTakeDownMainOpenViewModel)vmItem).ClosingDelayTime = byte.Parse(value.ToString()),
            vmItem => ((IControlDataItemTakeDownMainOpenViewModel)vmItem).ClosingDelayTime);
    }


    private void CreateContextMenuTransferCastingOffCombine()
    {
        // Casting-off combine items are listed without a value setter or getter.
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemTransferCastingOffCombineViewModel>(ControlDataKind.TransferCastingOffCombine,
            ((IControlDataRepository<IControlDataItemTransferCastingOffCombineViewModel, IControlDataTransferCastingOffCombineRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferCastingOffCombineViewModel).CreateNewEditableItems());
    }


    /// <summary>
    /// Builds this list by hand instead of through the generic helper, because each item needs the
    /// multi-system item view model rather than the repository item view model.
    /// </summary>
    private void CreateContextMenuTransferMultiSystem()
    {
        List<ContextMenuItemBaseViewModel> transferMultiSystemItems = [];

        // CreateNewEditableItems supplies new item view models on each call, so rebuilding the
        // menu does not reuse items from an earlier build.
        IEnumerable<IControlDataItemTransferMultiSystemViewModel> items = ((IControlDataRepository<IControlDataItemTransferMultiSystemViewModel, IControlDataTransferMultiSystemRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferMultiSystemViewModel).CreateNewEditableItems();

        foreach (var item in items)
        {
            // Each repository item becomes one entry, in the order the repository yields them. An
            // empty repository gives a menu that holds only the separator and the fixed entries.
            transferMultiSystemItems.Add(CreateContextMenuMultiSystemItemViewModel(ControlDataKind.TransferMultiSystem, item));
        }

        // This separator divides the value entries from the transparent, default and delete
        // entries added next.
        transferMultiSystemItems.Add(new ContextMenuItemSeparatorViewModel());
        // The list is passed by ref, so the helper may extend or replace the instance that gets
        // cached on the next line.
        Add_Transparent_Default_Delete_MenuItems(ControlDataKind.TransferMultiSystem, ref transferMultiSystemItems);
        // The cache is keyed by RasterImageControlDataKind, so the ControlDataKind is converted
        // through its byte value. The list lands under the member with the same number and
        // overwrites any earlier list for it.
        controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)ControlDataKind.TransferMultiSystem] = transferMultiSystemItems;
    }


    private void CreateContextMenuTransferSeparateKw()
    {
        // Separate-KW items are passed without value delegates, so the generic helper gets only
        // the kind and items.
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemTransferSeparateKwViewModel>(ControlDataKind.TransferSeparateKw,
            ((IControlDataRepository<IControlDataItemTransferSeparateKwViewModel, IControlDataTransferSeparateKwRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferSeparateKwViewModel).CreateNewEditableItems());
    }


    private void CreateContextMenuTransferSurrounding()
    {
        // Same byte parsing rule as the take-down main open setter, but it writes the item's Value
        // property: values 0 to 255 are accepted, and anything larger throws OverflowException.
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemTransferSurroundingViewModel>(ControlDataKind.TransferSurrounding,
            ((IControlDataRepository<IControlDataItemTransferSurroundingViewModel, IControlDataTransferSurroundingRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferSurroundingViewModel).CreateNewEditableItems(), (vmItem, value) => ((IControlDataItemTransferSurroundingViewModel)vmItem).Value = byte.Parse(value.ToString()),
            vmItem => ((IControlDataItemTransferSurroundingViewModel)vmItem).Value);
    }


    private void CreateContextMenuWarpCamElementFront()
    {
        // The front and rear warp cam element menus differ only in the repository and kind they
        // use.
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemWarpCamElementFrontViewModel>(ControlDataKind.WarpCamElementFront,
            ((IControlDataRepository<IControlDataItemWarpCamElementFrontViewModel, IControlDataWarpCamElementFrontRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataWarpCamElementFrontViewModel).CreateNewEditableItems());
    }


    private void CreateContextMenuWarpCamElementRear()
    {
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemWarpCamElementRearViewModel>(ControlDataKind.WarpCamElementRear,
            ((IControlDataRepository<IControlDataItemWarpCamElementRearViewModel, IControlDataWarpCamElementRearRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataWarpCamElementRearViewModel).CreateNewEditableItems());
    }


    /// <summary>
    /// Chooses which YcPreset layout to build. Both variants write the same cache slot, so only the
    /// last build is kept.
    /// </summary>
    private void CreateContextMenuYcPreset()
    {
        // Null-conditional access means that a missing project, pattern collection or machine data
        // leads to the layout without collection clamp.
        var machineData = DrawingViewViewModelBase.PatternProjectData?.PatternCollection?.MachineData;
        if(machineData is not null && false /* machineData.IsControlDataAvailable(ControlDataKind.YcPresetForCollectionClamp) (other version, no such control data here) */)
        {
            CreateContextMenuYcPresetForMachineWithCollectionClamp();
        }
        else
        {
            CreateContextMenuYcPresetForMachineWithoutCollectionClamp();
        }
    }


    private void CreateContextMenuYlc()
    {
        // YLC items are listed with no value delegates.
        CreateContextMenuOfControlDataRepositoryItems<IControlDataItemYlcViewModel>(ControlDataKind.Ylc,
            ((IControlDataRepository<IControlDataItemYlcViewModel, IControlDataYlcRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataYlcViewModel).CreateNewEditableItems());
    }


    /// <summary>
    /// Lays out the YcPreset menu with a single group break after the first two value entries.
    /// </summary>
    private void CreateContextMenuYcPresetForMachineWithCollectionClamp()
    {
        List<ContextMenuItemBaseViewModel> cdValueMenuItems = [];

        // Each preset item runs through the filter below. Only items that pass it become entries.
        foreach (IControlDataItemYcPresetViewModel ycPresetVm in ((IControlDataRepository<IControlDataItemYcPresetViewModel, IControlDataYcPresetRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataYcPresetViewModel).CreateNewEditableItems())
        {
            if (false /* ycPresetVm.VmFactoryYcPresetItemKind is VmFactoryYcPresetItemKind.Kl or VmFactoryYcPresetItemKind.Klmi or VmFactoryYcPresetItemKind.KlEp or VmFactoryYcPresetItemKind.KlUnterwerfen or VmFactoryYcPresetItemKind.KlMultiSystemWaerend (other version) */)
            {
                // Both delegates start as null and are filled in only by one of the offset cases
                // below. When none applies, they reach the item factory as null.
                Action<IRepositoryBindingBase, object> valueChangedAction = null;
                Func<IRepositoryBindingBase, object> getValueFunc = null;

                if (false /* ycPresetVm.ClampInstruction == ClampInstruction.KlAusoeffnenWaerend (other version) */ || false /* ycPresetVm.ClampInstruction == ClampInstruction.KlSchliessenWaerend (other version) */)
                {
                    // The offset setters parse as ushort, so row and needle offsets accept 0 to
                    // 65535. Larger text throws OverflowException.
                    valueChangedAction = (vmItem, value) => ((IControlDataItemYcPresetViewModel)vmItem).ClampOffsetRows = ushort.Parse(value.ToString());
                    getValueFunc = vmItem => ((IControlDataItemYcPresetViewModel)vmItem).ClampOffsetRows;
                }
                else if (false /* ycPresetVm.ClampOpenInstruction == ClampInstruction.KlOeffnenWaerendNadelzeile (other version) */)
                {
                    valueChangedAction = (vmItem, value) => ((IControlDataItemYcPresetViewModel)vmItem).ClampOpenOffsetRows = ushort.Parse(value.ToString());
                    getValueFunc = vmItem => ((IControlDataItemYcPresetViewModel)vmItem).ClampOpenOffsetRows;
                }
                else if (false /* ycPresetVm.YcBorderPos == IControlDataEnums.YCBorderPos.BetweenNeedles (other version) */)
                {
                    valueChangedAction = (vmItem, value) => ((IControlDataItemYcPresetViewModel)vmItem).YcBorderPosOffsetNeedle = ushort.Parse(value.ToString());
                    getValueFunc = vmItem => ((IControlDataItemYcPresetViewModel)vmItem).YcBorderPosOffsetNeedle;
                }

                // Kind and ControlData are read through the Rw and item interfaces of the same
                // object, so the entry is tied to this preset item's own data.
                ContextMenuRepositoryItemViewModel vm = CreateContextMenuItemViewModelOfRepositoryItem(ycPresetVm, ((IControlDataBaseRw)ycPresetVm).Kind, ((IControlDataItemYcPresetViewModel)ycPresetVm).ControlData, valueChangedAction, getValueFunc);
                // The preset item's own value range is copied onto the menu entry as its limits,
                // so each entry can have different bounds.
                vm.MinimumValue = ycPresetVm.ValueRangeMinimum;
                vm.MaximumValue = ycPresetVm.ValueRangeMaximum;
                cdValueMenuItems.Add(vm);
            }
        }

        // Insert(2) needs at least two entries in the list; with fewer, List.Insert throws
        // ArgumentOutOfRangeException.
        cdValueMenuItems.Insert(2, new ContextMenuItemSeparatorViewModel());
        cdValueMenuItems.Add(new ContextMenuItemSeparatorViewModel());
        // A trailing separator followed by the transparent, default and delete entries closes the
        // list, in the same shape as the multi-system menu.
        Add_Transparent_Default_Delete_MenuItems(ControlDataKind.YcPreset, ref cdValueMenuItems);

        controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)ControlDataKind.YcPreset] = cdValueMenuItems;
    }


    /// <summary>
    /// Lays out the YcPreset menu in fixed groups separated at set positions. This layout relies on
    /// the repository yielding preset items in a stable order.
    /// </summary>
    private void CreateContextMenuYcPresetForMachineWithoutCollectionClamp()
    {
        List<ContextMenuItemBaseViewModel> cdValueMenuItems = [];

        foreach (IControlDataItemYcPresetViewModel ycPresetVm in ((IControlDataRepository<IControlDataItemYcPresetViewModel, IControlDataYcPresetRw>)DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataYcPresetViewModel).CreateNewEditableItems())
        {
            if (true /* ycPresetVm.VmFactoryYcPresetItemKind != VmFactoryYcPresetItemKind.KlMultiSystemWaerend (other version) */ && true /* ycPresetVm.VmFactoryYcPresetItemKind != VmFactoryYcPresetItemKind.Anmerkung (other version) */)
            {
                // When no offset case applies, these delegates stay null and the entry is created
                // without a value setter or getter.
                Action<IRepositoryBindingBase, object> valueChangedAction = null;
                Func<IRepositoryBindingBase, object> getValueFunc = null;

                if (false /* ycPresetVm.ClampInstruction == ClampInstruction.KlAusoeffnenWaerend (other version) */ || false /* ycPresetVm.ClampInstruction == ClampInstruction.KlSchliessenWaerend (other version) */)
                {
                    // The setter receives the menu item rather than ycPresetVm, casts it back to
                    // the preset interface, and parses the text as ushort. For example, "40" sets
                    // ClampOffsetRows to 40.
                    valueChangedAction = (vmItem, value) => ((IControlDataItemYcPresetViewModel)vmItem).ClampOffsetRows = ushort.Parse(value.ToString());
                    getValueFunc = vmItem => ((IControlDataItemYcPresetViewModel)vmItem).ClampOffsetRows;
                }
                else if (false /* ycPresetVm.ClampOpenInstruction == ClampInstruction.KlOeffnenWaerendNadelzeile (other version) */)
                {
                    valueChangedAction = (vmItem, value) => ((IControlDataItemYcPresetViewModel)vmItem).ClampOpenOffsetRows = ushort.Parse(value.ToString());
                    getValueFunc = vmItem => ((IControlDataItemYcPresetViewModel)vmItem).ClampOpenOffsetRows;
                }
                else if (false /* ycPresetVm.YcBorderPos == IControlDataEnums.YCBorderPos.BetweenNeedles (other version) */)
                {
                    valueChangedAction = (vmItem, value) => ((IControlDataItemYcPresetViewModel)vmItem).YcBorderPosOffsetNeedle = ushort.Parse(value.ToString());
                    getValueFunc = vmItem => ((IControlDataItemYcPresetViewModel)vmItem).YcBorderPosOffsetNeedle;
                }

                // The factory receives the item, its kind, its control data and the chosen
                // delegates. The result is typed as ContextMenuRepositoryItemViewModel, so the
                // range can be set next.
                ContextMenuRepositoryItemViewModel vm = CreateContextMenuItemViewModelOfRepositoryItem(ycPresetVm, ((IControlDataBaseRw)ycPresetVm).Kind, ((IControlDataItemYcPresetViewModel)ycPresetVm).ControlData, valueChangedAction, getValueFunc);
                // MaximumValue comes from the preset item's ValueRangeMaximum, so each entry keeps
                // its own upper bound.
                vm.MinimumValue = ycPresetVm.ValueRangeMinimum;
                vm.MaximumValue = ycPresetVm.ValueRangeMaximum;
                cdValueMenuItems.Add(vm);
            }
        }

        // Each index counts separators inserted earlier. After Insert(2) the groups run 2, then 5
        // (Insert(8)), then 3 (Insert(12)), then 2 (Insert(15)) value entries. Insert(15) needs at
        // least 12 value entries, or List.Insert throws ArgumentOutOfRangeException.
        cdValueMenuItems.Insert(2, new ContextMenuItemSeparatorViewModel());
        cdValueMenuItems.Insert(8, new ContextMenuItemSeparatorViewModel());
        cdValueMenuItems.Insert(12, new ContextMenuItemSeparatorViewModel());
        cdValueMenuItems.Insert(15, new ContextMenuItemSeparatorViewModel());
        // Entries after the fourth group form the last group, and this separator closes it before
        // the fixed entries.
        cdValueMenuItems.Add(new ContextMenuItemSeparatorViewModel());
        // Passed by ref for the same reason as in the multi-system menu: the cached list is
        // whatever instance the helper leaves in cdValueMenuItems.
        Add_Transparent_Default_Delete_MenuItems(ControlDataKind.YcPreset, ref cdValueMenuItems);

        // This overwrites the YcPreset slot that the collection-clamp layout also writes, so only
        // the layout built last stays in the cache.
        controlDataKindContextMenuItemsCache[(RasterImageControlDataKind)(byte)ControlDataKind.YcPreset] = cdValueMenuItems;
    }

    #endregion Context menu item creation for specific control data item kinds
    
}
