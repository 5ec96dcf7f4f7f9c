using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;

/// <summary>
/// Fixed list of PowerTensionSettingsMode entries.
/// </summary>
public interface IPowerTensionSettingsModeViewModel : IStaticRepository<IPowerTensionSettingsModeItemViewModel>
{
}
