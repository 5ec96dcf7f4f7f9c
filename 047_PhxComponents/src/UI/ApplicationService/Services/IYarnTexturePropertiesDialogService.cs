using Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the YarnTexturePropertiesDialog (dialog of several data items at once); implemented by the main window's YarnTexturePropertiesDialogService.
/// </summary>
public interface IYarnTexturePropertiesDialogService : IMultipleDialogServiceBase<IYarnTexturePropertiesDialog, IYarnTextureViewModel>
{
}
