using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColorDefinitionMode;

/// <summary>
/// Fixed list of ColorDefinitionMode entries.
/// </summary>
public interface IColorDefinitionModeViewModel : IStaticRepository<IColorDefinitionModeItemViewModel>
{
}
