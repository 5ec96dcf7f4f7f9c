using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingRangeEnd;

/// <summary>
/// One entry of the fixed list that KnittingRangeEndViewModel holds.
/// </summary>
public interface IKnittingRangeEndItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.KnittingRangeEnd>
{
}
