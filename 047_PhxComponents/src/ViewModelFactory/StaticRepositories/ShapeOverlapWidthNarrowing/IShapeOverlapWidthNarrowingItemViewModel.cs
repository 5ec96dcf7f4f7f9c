using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

/// <summary>
/// One entry of the fixed list that ShapeOverlapWidthNarrowingViewModel holds.
/// </summary>
public interface IShapeOverlapWidthNarrowingItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeOverlapWidthNarrowing?>
{
}
