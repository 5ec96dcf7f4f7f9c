using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType;

/// <summary>
/// Fixed list of ShapeInputType entries.
/// </summary>
public interface IShapeInputTypeViewModel : IStaticRepository<IShapeInputTypeItemViewModel>
{
}
