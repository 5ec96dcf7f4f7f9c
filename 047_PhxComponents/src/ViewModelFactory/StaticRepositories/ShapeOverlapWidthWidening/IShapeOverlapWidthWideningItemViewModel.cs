using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

/// <summary>
/// One entry of the fixed list that ShapeOverlapWidthWideningViewModel holds.
/// </summary>
public interface IShapeOverlapWidthWideningItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeOverlapWidthWidening>
{
}
