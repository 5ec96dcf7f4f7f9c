using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;

/// <summary>
/// The contract of ControlDataKnittingSystemViewModel, as its callers use it.
/// </summary>
public interface IControlDataKnittingSystemViewModel : IControlDataRepository<IControlDataItemKnittingSystemViewModel, IControlDataKnittingSystemRw>
{
}
