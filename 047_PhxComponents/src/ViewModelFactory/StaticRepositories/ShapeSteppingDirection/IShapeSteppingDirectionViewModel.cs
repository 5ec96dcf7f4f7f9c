using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSteppingDirection;

/// <summary>
/// Fixed list of ShapeSteppingDirection entries.
/// </summary>
public interface IShapeSteppingDirectionViewModel : IStaticRepository<IShapeSteppingDirectionItemViewModel>
{
}
