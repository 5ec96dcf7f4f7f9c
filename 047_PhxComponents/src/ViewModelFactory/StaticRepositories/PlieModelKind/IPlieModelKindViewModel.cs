using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieModelKind;

/// <summary>
/// Fixed list of PlieModelKind entries.
/// </summary>
public interface IPlieModelKindViewModel : IStaticRepository<IPlieModelKindItemViewModel>
{
}
