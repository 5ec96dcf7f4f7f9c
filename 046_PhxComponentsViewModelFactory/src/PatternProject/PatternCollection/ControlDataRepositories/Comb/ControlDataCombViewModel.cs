using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb
{
    /// <summary>
    /// ViewModel to hold whatever type of <see cref="IControlDataItemCombViewModel"/>.
    /// </summary>
    public class ControlDataCombViewModel : ControlDataRepository<IControlDataItemCombViewModel, IControlDataCombRw>, IControlDataCombViewModel
    {
        public ControlDataCombViewModel()
        {
            SetBaseInformation();
        }

        /// <summary>
        /// Creates a new <see cref="IControlDataItemCombViewModel"/> from a ControlData reference object (model).
        /// </summary>
        /// <param name="cdItem">Reference object</param>
        /// <returns></returns>
        public override IControlDataItemCombViewModel CreateNewItem(IControlDataCombRw cdItem)
        {
            return new ControlDataItemCombViewModel(cdItem);
        }

        /// <summary>
        /// Creates a new <see cref="IControlDataItemCombViewModel"/> from possible values.
        /// </summary>
        /// <returns>List of items with new values</returns>
        public override IEnumerable<IControlDataItemCombViewModel> CreateNewEditableItems()
        {
            // The three templates are offered in this fixed order: position, top, then open
            // position.
            var currentPositionCd = DependencyInjectionFactory.GetInstance<IControlDataCombRw>();
            // The position template gets no top position here, so its indicator shows "=^=" with
            // no value.
            currentPositionCd.SetCombInstruction(CombInstruction.WaitPosition);

            var topCd = DependencyInjectionFactory.GetInstance<IControlDataCombRw>();
            topCd.SetCombInstruction(CombInstruction.Top);

            var openPositionCd = DependencyInjectionFactory.GetInstance<IControlDataCombRw>();
            openPositionCd.SetCombInstruction(CombInstruction.Open);
            // A list is returned instead of yield, so each call builds the three items at once.
            return new List<IControlDataItemCombViewModel>()
            {
                CreateNewItem(currentPositionCd),
                CreateNewItem(topCd),
                CreateNewItem(openPositionCd)
            };
        }
    }
}
