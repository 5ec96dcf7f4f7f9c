using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;

/// <summary>
/// One entry of the fixed list that ShapeNarrowingLookViewModel holds.
/// </summary>
public interface IShapeNarrowingLookItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeNarrowingLook>
{
}
