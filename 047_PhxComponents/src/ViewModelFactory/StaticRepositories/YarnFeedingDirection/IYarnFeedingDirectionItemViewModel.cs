using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;

/// <summary>
/// One entry of the fixed list that YarnFeedingDirectionViewModel holds.
/// </summary>
public interface IYarnFeedingDirectionItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.YarnFeedingDirection>
{
}
