using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.FancyStitchMode;

/// <summary>
/// Fixed list of FancyStitchMode entries.
/// </summary>
public interface IFancyStitchModeViewModel : IStaticRepository<IFancyStitchModeItemViewModel>
{
}
