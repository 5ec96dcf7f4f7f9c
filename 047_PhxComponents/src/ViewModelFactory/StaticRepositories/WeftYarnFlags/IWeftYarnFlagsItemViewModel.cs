using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;

/// <summary>
/// One entry of the fixed list that WeftYarnFlagsViewModel holds.
/// </summary>
public interface IWeftYarnFlagsItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.WeftYarnFlags>
{
}
