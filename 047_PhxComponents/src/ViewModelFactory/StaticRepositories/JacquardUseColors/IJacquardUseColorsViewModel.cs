using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseColors;

/// <summary>
/// Fixed list of JacquardUseColors entries.
/// </summary>
public interface IJacquardUseColorsViewModel : IStaticRepository<IJacquardUseColorsItemViewModel>
{
}
