using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnitInSetting;

/// <summary>
/// One entry of the fixed list that KnitInSettingViewModel holds.
/// </summary>
public interface IKnitInSettingItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.KnitInSetting>
{
}
