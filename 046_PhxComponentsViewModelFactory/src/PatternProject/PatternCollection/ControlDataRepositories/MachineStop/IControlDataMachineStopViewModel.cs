using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;

/// <summary>
/// Interface for class "ControlDataMachineStopViewModel".
/// </summary>
public interface IControlDataMachineStopViewModel : IControlDataRepository<IControlDataItemMachineStopViewModel, IControlDataMachineStopRw>
{

}
