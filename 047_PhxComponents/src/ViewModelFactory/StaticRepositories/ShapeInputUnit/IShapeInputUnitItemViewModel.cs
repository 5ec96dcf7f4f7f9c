using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit;

/// <summary>
/// One entry of the fixed list that ShapeInputUnitViewModel holds.
/// </summary>
public interface IShapeInputUnitItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeInputUnit>
{
}
