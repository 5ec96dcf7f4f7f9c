using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnitInSetting;

/// <summary>
/// Fixed list of KnitInSetting entries.
/// </summary>
public interface IKnitInSettingViewModel : IStaticRepository<IKnitInSettingItemViewModel>
{
}
