using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;

/// <summary>
/// Fixed list of YarnFeedingDirection entries.
/// </summary>
public interface IYarnFeedingDirectionViewModel : IStaticRepository<IYarnFeedingDirectionItemViewModel>
{
}
