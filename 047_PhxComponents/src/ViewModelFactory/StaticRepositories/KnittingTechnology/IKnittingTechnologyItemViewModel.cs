using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;

/// <summary>
/// One entry of the fixed list that KnittingTechnologyViewModel holds.
/// </summary>
public interface IKnittingTechnologyItemViewModel : IStaticRepositoryItem<Data.PatternData.KnittingTechnology?>
{
}
