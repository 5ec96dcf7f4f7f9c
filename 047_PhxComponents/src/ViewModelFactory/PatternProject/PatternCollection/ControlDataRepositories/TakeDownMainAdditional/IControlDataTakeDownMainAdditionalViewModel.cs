using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;

/// <summary>
/// The contract of ControlDataTakeDownMainAdditionalViewModel, as its callers use it.
/// </summary>
public interface IControlDataTakeDownMainAdditionalViewModel : IControlDataRepository<IControlDataItemTakeDownMainAdditionalViewModel, IControlDataTakeDownMainRw>
{
}
