using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementRegionKind;

/// <summary>
/// One entry of the fixed list that KnittingElementRegionKindViewModel holds.
/// </summary>
public interface IKnittingElementRegionKindItemViewModel : IStaticRepositoryItem<ModuleRegionKind>
{
}
