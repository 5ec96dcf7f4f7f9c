using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SteppingHeight;

/// <summary>
/// Fixed list of SteppingHeight entries.
/// </summary>
public interface ISteppingHeightViewModel : IStaticRepository<ISteppingHeightItemViewModel>
{
}
