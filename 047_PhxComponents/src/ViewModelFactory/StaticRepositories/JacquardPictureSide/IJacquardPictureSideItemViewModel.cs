using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardPictureSide;

/// <summary>
/// One entry of the fixed list that JacquardPictureSideViewModel holds.
/// </summary>
public interface IJacquardPictureSideItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.JacquardPictureSide>
{
}
