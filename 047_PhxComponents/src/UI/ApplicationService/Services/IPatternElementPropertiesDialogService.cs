using Phx.Components.UI.Dialogs.PatternElement.PatternElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the PatternElementPropertiesDialog (dialog of several data items at once); implemented by the main window's PatternElementPropertiesDialogService.
/// </summary>
public interface IPatternElementPropertiesDialogService : IMultipleDialogServiceBase<IPatternElementPropertiesDialog, IPatternElementLocalViewModel>
{
}
