using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;

/// <summary>
/// The contract of ControlDataKnittingInRackingViewModel, as its callers use it.
/// </summary>
public interface IControlDataKnittingInRackingViewModel : IControlDataRepository<IControlDataItemKnittingInRackingViewModel, IControlDataKnittingInRackingRw>
{
}
