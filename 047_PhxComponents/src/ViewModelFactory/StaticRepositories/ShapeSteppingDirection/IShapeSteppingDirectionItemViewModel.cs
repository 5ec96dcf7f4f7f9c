using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSteppingDirection;

/// <summary>
/// One entry of the fixed list that ShapeSteppingDirectionViewModel holds.
/// </summary>
public interface IShapeSteppingDirectionItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeSteppingDirection>
{
}
