using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;

/// <summary>
/// The contract of ControlDataTakeDownMainOpenViewModel, as its callers use it.
/// </summary>
public interface IControlDataTakeDownMainOpenViewModel : IControlDataRepository<IControlDataItemTakeDownMainOpenViewModel, IControlDataTakeDownMainOpenRw>
{
}
