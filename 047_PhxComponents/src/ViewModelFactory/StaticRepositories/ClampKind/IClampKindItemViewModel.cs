using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;
using Clamp = Phx.Components.Data.PatternData.Tables.ClampKind;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;

/// <summary>
/// One entry of the fixed list that ClampKindViewModel holds.
/// </summary>
public interface IClampKindItemViewModel : IStaticRepositoryItem<Clamp>
{
}
