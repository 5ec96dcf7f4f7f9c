using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;

/// <summary>
/// Fixed list of ShapeNarrowingLook entries.
/// </summary>
public interface IShapeNarrowingLookViewModel : IStaticRepository<IShapeNarrowingLookItemViewModel>
{
}
