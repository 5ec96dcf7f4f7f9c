using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WMNType;

/// <summary>
/// Fixed list of WmnType entries.
/// </summary>
public interface IWmnTypeViewModel : IStaticRepository<IWmnTypeItemViewModel>
{
}
