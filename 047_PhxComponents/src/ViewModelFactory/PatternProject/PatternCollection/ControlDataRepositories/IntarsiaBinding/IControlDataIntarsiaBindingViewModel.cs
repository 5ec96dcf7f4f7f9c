using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;

/// <summary>
/// The contract of ControlDataIntarsiaBindingViewModel, as its callers use it.
/// </summary>
public interface IControlDataIntarsiaBindingViewModel : IControlDataRepository<IControlDataItemIntarsiaBindingViewModel, IControlDataIntarsiaBindingRw>
{
}
