using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;

/// <summary>
/// Fixed list of ShapeMarkLinePos entries.
/// </summary>
public interface IShapeMarkLinePosViewModel : IStaticRepository<IShapeMarkLinePosItemViewModel>
{
}
