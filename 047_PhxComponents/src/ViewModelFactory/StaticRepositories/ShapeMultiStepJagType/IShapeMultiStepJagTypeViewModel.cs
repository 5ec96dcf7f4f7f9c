using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMultiStepJagType;

/// <summary>
/// Fixed list of ShapeMultiStepJagType entries.
/// </summary>
public interface IShapeMultiStepJagTypeViewModel : IStaticRepository<IShapeMultiStepJagTypeItemViewModel>
{
}
