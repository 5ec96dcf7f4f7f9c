using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;

/// <summary>
/// One entry of the fixed list that KwLayerViewModel holds.
/// </summary>
public interface IKwLayerItemViewModel : IStaticRepositoryItem<Data.PatternData.State.KwLayer?>
{
}
