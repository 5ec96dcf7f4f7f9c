using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;

/// <summary>
/// The contract of ControlDataTakeDownFabricSensorViewModel, as its callers use it.
/// </summary>
public interface IControlDataTakeDownFabricSensorViewModel : IControlDataRepository<IControlDataItemTakeDownFabricSensorViewModel, IControlDataTakeDownFabricSensorRw>
{
}
