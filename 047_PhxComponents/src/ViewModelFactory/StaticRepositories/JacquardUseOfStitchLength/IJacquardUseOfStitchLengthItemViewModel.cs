using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseOfStitchLength;

/// <summary>
/// One entry of the fixed list that JacquardUseOfStitchLengthViewModel holds.
/// </summary>
public interface IJacquardUseOfStitchLengthItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.JacquardUseOfStitchLength>
{
}
