using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType;

/// <summary>
/// One entry of the fixed list that ShapeInputTypeViewModel holds.
/// </summary>
public interface IShapeInputTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeInputType>
{
}
