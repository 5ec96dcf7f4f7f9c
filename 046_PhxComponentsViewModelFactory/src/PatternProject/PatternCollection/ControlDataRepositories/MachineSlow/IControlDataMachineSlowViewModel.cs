using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;

/// <summary>
/// Interface for class "ControlDataMachineSlowViewModel".
/// </summary>
public interface IControlDataMachineSlowViewModel : IControlDataRepository<IControlDataItemMachineSlowViewModel, IControlDataMachineSlowRw>
{

}
