using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;

/// <summary>
/// Fixed list of ControlDataGroupKind entries.
/// </summary>
public interface IControlDataGroupKindViewModel : IStaticRepository<IControlDataGroupKindItemViewModel>
{
}
