using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront
{
    /// <summary>
    /// ViewModel to hold whatever type of <see cref="IControlDataItemHoldDownFrontViewModel"/>.
    /// </summary>
    public class ControlDataHoldDownFrontViewModel : ControlDataRepository<IControlDataItemHoldDownFrontViewModel, IControlDataHoldDownFrontRw>, IControlDataHoldDownFrontViewModel
    {
        public ControlDataHoldDownFrontViewModel(PatternProjectDataViewModel patternProjectDataViewModel)
        {
            ParentViewModel = patternProjectDataViewModel;
            SetBaseInformation();
        }

        /// <summary>
        /// Property that references the parent ViewModel. 
        /// </summary>
        public PatternProjectDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Creates a new <see cref="IControlDataItemHoldDownFrontViewModel"/> from a ControlData reference object (model).
        /// </summary>
        /// <param name="cdItem">Reference object</param>
        /// <returns></returns>
        public override IControlDataItemHoldDownFrontViewModel CreateNewItem(IControlDataHoldDownFrontRw cdItem)
        {
            return new ControlDataItemHoldDownFrontViewModel(cdItem);
        }

        /// <summary>
        /// Creates a new <see cref="IControlDataItemHoldDownFrontViewModel"/> from possible values.
        /// </summary>
        /// <returns>List of items with new values</returns>
        public override IEnumerable<IControlDataItemHoldDownFrontViewModel> CreateNewEditableItems()
        {
            // The default range applies unless the machine supports the second hold-down front
            // kind, which switches to the wider range.
            sbyte minValue = ValueRanges.Cd_HoldDownFront_MinValue;
            sbyte maxValue = ValueRanges.Cd_HoldDownFront_MaxValue;

            // Without a pattern collection or machine data the default range is kept, so the
            // editor still offers values.
            if (ParentViewModel.PatternCollectionViewModel?.MachineDataViewModel != null
                && false /* ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.IsControlDataAvailable(ControlDataKind.ControlData_HoldDownFront_2): other version, no such control data kind here */)
            {
                minValue = ValueRanges.Cd_HoldDownFront_BMS_MinValue;
                maxValue = ValueRanges.Cd_HoldDownFront_BMS_MaxValue;
            }

            // The bounds are inclusive. If the maximum were sbyte.MaxValue, i++ would wrap to -128
            // and the loop would never end.
            for (sbyte i = minValue; i <= maxValue; i++)
            {
                // Each offered value gets its own model instance from the container, so editing
                // one item cannot change another.
                var cd = DependencyInjectionFactory.GetInstance<IControlDataHoldDownFrontRw>();
                cd.SetValue(i);
                yield return CreateNewItem(cd);
            }
        }
    }
}
