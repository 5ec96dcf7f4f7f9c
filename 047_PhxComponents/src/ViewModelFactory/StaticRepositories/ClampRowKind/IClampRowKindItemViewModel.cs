using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind;

/// <summary>
/// The contract of ClampRowKindItemViewModel, as its callers use it.
/// </summary>
public interface IClampRowKindItemViewModel : INumericStaticRepositoryItem<Phx.Components.Data.PatternData.Tables.ClampRowKind>
{
}
