using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSide;

/// <summary>
/// Fixed list of ShapeSide entries.
/// </summary>
public interface IShapeSideViewModel : IStaticRepository<IShapeSideItemViewModel>
{
}
