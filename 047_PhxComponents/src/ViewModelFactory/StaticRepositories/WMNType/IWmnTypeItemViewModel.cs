using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WMNType;

/// <summary>
/// One entry of the fixed list that WmnTypeViewModel holds.
/// </summary>
public interface IWmnTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.WMNType?>
{
}
