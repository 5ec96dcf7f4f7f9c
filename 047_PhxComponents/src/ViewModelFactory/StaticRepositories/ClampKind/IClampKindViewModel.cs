using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;

/// <summary>
/// Fixed list of ClampKind entries.
/// </summary>
public interface IClampKindViewModel : IStaticRepository<IClampKindItemViewModel>
{
}
