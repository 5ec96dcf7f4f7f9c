using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;

/// <summary>
/// The contract of ControlDataKnittingOutViewModel, as its callers use it.
/// </summary>
public interface IControlDataKnittingOutViewModel : IControlDataRepository<IControlDataItemKnittingOutViewModel, IControlDataKnittingOutRw>
{
}
