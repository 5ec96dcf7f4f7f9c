using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind;

/// <summary>
/// Fixed list of ClampRowKind entries.
/// </summary>
public interface IClampRowKindViewModel : IStaticRepository<IClampRowKindItemViewModel>
{
}
