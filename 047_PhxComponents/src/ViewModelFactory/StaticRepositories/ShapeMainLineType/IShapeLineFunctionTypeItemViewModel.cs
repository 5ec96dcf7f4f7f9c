using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMainLineType;

/// <summary>
/// One entry of the fixed list that ShapeLineFunctionTypeViewModel holds.
/// </summary>
public interface IShapeLineFunctionTypeItemViewModel : IStaticRepositoryItem<ShapeLineFunctionType>
{
}
