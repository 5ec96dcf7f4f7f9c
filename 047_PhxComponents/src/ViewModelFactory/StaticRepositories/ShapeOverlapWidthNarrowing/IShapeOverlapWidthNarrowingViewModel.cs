using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

/// <summary>
/// Fixed list of ShapeOverlapWidthNarrowing entries.
/// </summary>
public interface IShapeOverlapWidthNarrowingViewModel : IStaticRepository<IShapeOverlapWidthNarrowingItemViewModel>
{
}
