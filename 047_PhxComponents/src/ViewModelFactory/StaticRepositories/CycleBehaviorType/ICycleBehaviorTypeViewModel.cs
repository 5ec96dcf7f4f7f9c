using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType;

/// <summary>
/// Fixed list of CycleBehaviorType entries.
/// </summary>
public interface ICycleBehaviorTypeViewModel : IStaticRepository<ICycleBehaviorTypeItemViewModel>
{
}
