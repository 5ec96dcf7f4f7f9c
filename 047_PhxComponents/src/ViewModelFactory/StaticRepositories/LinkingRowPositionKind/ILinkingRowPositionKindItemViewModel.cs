using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.LinkingRowPositionKind;

/// <summary>
/// One entry of the fixed list that LinkingRowPositionKindViewModel holds.
/// </summary>
public interface ILinkingRowPositionKindItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.LinkingRowPositionKind>
{
}
