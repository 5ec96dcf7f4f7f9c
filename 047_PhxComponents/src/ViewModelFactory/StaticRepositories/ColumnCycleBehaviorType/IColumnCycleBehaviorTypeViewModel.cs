using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;

/// <summary>
/// Fixed list of ColumnCycleBehaviorType entries.
/// </summary>
public interface IColumnCycleBehaviorTypeViewModel : IStaticRepository<IColumnCycleBehaviorTypeItemViewModel>
{
}
