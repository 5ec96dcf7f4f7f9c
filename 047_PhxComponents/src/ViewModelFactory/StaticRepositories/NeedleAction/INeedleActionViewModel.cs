using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;

namespace Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;

/// <summary>
/// Fixed list of NeedleAction entries.
/// </summary>
public interface INeedleActionViewModel : IStaticRepository<INeedleActionItemViewModel>
{
}
