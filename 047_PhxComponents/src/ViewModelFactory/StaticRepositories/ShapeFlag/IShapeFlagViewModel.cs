using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;

/// <summary>
/// Fixed list of ShapeFlag entries.
/// </summary>
public interface IShapeFlagViewModel : IStaticRepository<IShapeFlagItemViewModel>
{
}
