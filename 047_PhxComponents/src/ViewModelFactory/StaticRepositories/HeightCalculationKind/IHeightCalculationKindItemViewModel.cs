using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.HeightCalculationKind;

/// <summary>
/// One entry of the fixed list that HeightCalculationKindViewModel holds.
/// </summary>
public interface IHeightCalculationKindItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.HeightCalculationKind>
{
}
