using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;

/// <summary>
/// One entry of the fixed list that PowerTensionSettingsModeViewModel holds.
/// </summary>
public interface IPowerTensionSettingsModeItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.PowerTensionSettingsMode?>
{
}
