using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;

/// <summary>
/// One entry of the fixed list that ShapeElementTypeViewModel holds.
/// </summary>
public interface IShapeElementTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeElementType>
{
}
