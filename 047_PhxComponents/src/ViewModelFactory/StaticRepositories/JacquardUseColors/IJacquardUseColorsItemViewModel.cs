using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseColors;

/// <summary>
/// One entry of the fixed list that JacquardUseColorsViewModel holds.
/// </summary>
public interface IJacquardUseColorsItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.JacquardUseColors>
{
}
