using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;

/// <summary>
/// Representation of the hold down rear control data repository
/// </summary>
public class ControlDataHoldDownRearViewModel
    : ControlDataRepository<IControlDataItemHoldDownRearViewModel, IControlDataHoldDownRearRw>, IControlDataHoldDownRearViewModel
{
    #region [PublicConstructor]
    /// <summary>
    /// PublicConstructor
    /// </summary>
    /// <param name="patternProjectDataViewModel"> The <see cref="PatternProjectDataViewModel"/> that contains the instance.</param>
    public ControlDataHoldDownRearViewModel(PatternProjectDataViewModel patternProjectDataViewModel)
    {
        // The parent has to be assigned before SetBaseInformation, because the editable items read
        // the machine data through it.
        this.ParentViewModel = patternProjectDataViewModel;
        this.SetBaseInformation();
    }
    #endregion

    #region [PublicProperty: ParentViewModel]
    /// <summary>
    /// Gets the <see cref="PatternProjectDataViewModel"/> that contains the instance.
    /// </summary>
    public PatternProjectDataViewModel ParentViewModel { get; }
    #endregion

    #region [PublicMethod]
    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewItem"/>>
    public override IControlDataItemHoldDownRearViewModel CreateNewItem(IControlDataHoldDownRearRw cdItem) => new ControlDataItemHoldDownRearViewModel(cdItem);

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewEditableItems"/>
    public override IEnumerable<IControlDataItemHoldDownRearViewModel> CreateNewEditableItems()
    {
        // The default range applies when there is no machine data or the machine does not offer
        // the BM_S variant.
        var minValue = Phx.Components.Infrastructure.ValueRanges.Cd_HoldDownRear_MinValue;
        var maxValue = Phx.Components.Infrastructure.ValueRanges.Cd_HoldDownRear_MaxValue;

        // Definition des Wertebereiches
        if (this.ParentViewModel.PatternCollectionViewModel?.MachineDataViewModel != null && 
            false /* this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.IsControlDataAvailable(ControlDataKind.HoldDownRear_BM_S): other version, no such control data kind here */)
        {
            // Machines that support the BM_S hold-down use their own limits instead.
            minValue = Phx.Components.Infrastructure.ValueRanges.Cd_HoldDownRear_BMS_MinValue;
            maxValue = Phx.Components.Infrastructure.ValueRanges.Cd_HoldDownRear_BMS_MaxValue;
        }

        // One item per value, inclusive at both ends: a range of minus 2 to 2 gives five items.
        // Because the items are yielded lazily, the range is read again each time the sequence is
        // enumerated.
        for (var i = minValue; i <= maxValue; i++)
        {
            var item1 = Phx.DependencyInjectionFactory.GetInstance<IControlDataHoldDownRearRw>();
            item1.SetValue(i);
            yield return this.CreateNewItem(item1);
        }
    }
    #endregion
}
