using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMultiStepJagType;

/// <summary>
/// One entry of the fixed list that ShapeMultiStepJagTypeViewModel holds.
/// </summary>
public interface IShapeMultiStepJagTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeMultiStepJagType>
{
}
