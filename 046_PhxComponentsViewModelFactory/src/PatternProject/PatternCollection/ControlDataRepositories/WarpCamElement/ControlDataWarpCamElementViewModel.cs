/*
 * Repositories that produce warp cam element item view models for the front and the rear.
 * CreateNewItem wraps existing control data, while CreateNewEditableItems resolves a record from
 * the dependency injection factory, sets it to On and returns it wrapped as the only template
 * item.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement
{
    public class ControlDataWarpCamElementFrontViewModel : ControlDataRepository<IControlDataItemWarpCamElementFrontViewModel, IControlDataWarpCamElementFrontRw>, IControlDataWarpCamElementFrontViewModel
    {
        /// <summary>
        /// SetBaseInformation is inherited and runs once when the repository is built.
        /// </summary>
        public ControlDataWarpCamElementFrontViewModel() => SetBaseInformation();

        public override IControlDataItemWarpCamElementFrontViewModel CreateNewItem(IControlDataWarpCamElementFrontRw cdItem) => new ControlDataItemWarpCamElementFrontViewModel(cdItem);

        public override IEnumerable<IControlDataItemWarpCamElementFrontViewModel> CreateNewEditableItems()
        {
            // The record comes from the dependency injection factory, so its concrete type is
            // whatever is registered for the interface.
            IControlDataWarpCamElementFrontRw controlData = Phx.DependencyInjectionFactory.GetInstance<IControlDataWarpCamElementFrontRw>();

            // The instruction is set before wrapping, because the item view model derives its
            // display text and indicator from it only in its constructor.
            controlData.SetInstruction(WarpCamElementInstruction.On);

            // A one-element list: the only template offered is the On state.
            return new List<IControlDataItemWarpCamElementFrontViewModel>()
            {
                CreateNewItem(controlData)
            };
        }
    }

    public class ControlDataWarpCamElementRearViewModel : ControlDataRepository<IControlDataItemWarpCamElementRearViewModel, IControlDataWarpCamElementRearRw>, IControlDataWarpCamElementRearViewModel
    {
        /// <summary>
        /// The rear repository follows the same steps with the rear record and item types.
        /// </summary>
        public ControlDataWarpCamElementRearViewModel() => SetBaseInformation();

        public override IControlDataItemWarpCamElementRearViewModel CreateNewItem(IControlDataWarpCamElementRearRw cdItem) => new ControlDataItemWarpCamElementRearViewModel(cdItem);

        public override IEnumerable<IControlDataItemWarpCamElementRearViewModel> CreateNewEditableItems()
        {
            IControlDataWarpCamElementRearRw controlData = Phx.DependencyInjectionFactory.GetInstance<IControlDataWarpCamElementRearRw>();

            controlData.SetInstruction(WarpCamElementInstruction.On);

            return new List<IControlDataItemWarpCamElementRearViewModel>()
            {
                CreateNewItem(controlData)
            };
        }
    }
}
