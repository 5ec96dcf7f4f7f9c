using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

/// <summary>
/// Fixed list of ShapeOverlapWidthWidening entries.
/// </summary>
public interface IShapeOverlapWidthWideningViewModel : IStaticRepository<IShapeOverlapWidthWideningItemViewModel>
{
}
