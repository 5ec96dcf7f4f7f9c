using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;

/// <summary>
/// Fixed list of SystemModification entries.
/// </summary>
public interface ISystemModificationViewModel : IStaticRepository<ISystemModificationItemViewModel>
{
}
