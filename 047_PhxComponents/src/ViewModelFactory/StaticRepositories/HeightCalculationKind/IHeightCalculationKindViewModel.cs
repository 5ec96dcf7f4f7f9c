using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.HeightCalculationKind;

/// <summary>
/// Fixed list of HeightCalculationKind entries.
/// </summary>
public interface IHeightCalculationKindViewModel : IStaticRepository<IHeightCalculationKindItemViewModel>
{
}
