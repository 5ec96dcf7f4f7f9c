using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the YarnTypePropertiesDialog (dialog of several data items at once); implemented by the main window's YarnTypePropertiesDialogService.
/// </summary>
public interface IYarnTypePropertiesDialogService : IMultipleDialogServiceBase<IYarnTypePropertiesDialog, IYarnTypeViewModel>
{
}
