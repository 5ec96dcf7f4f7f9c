using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.FancyStitchMode;

/// <summary>
/// One entry of the fixed list that FancyStitchModeViewModel holds.
/// </summary>
public interface IFancyStitchModeItemViewModel : IStaticRepositoryItem<Data.PatternData.PatternProject.FancyStitchMode>
{
}
