using Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the YarnCompositionPropertiesDialog (dialog of several data items at once); implemented by the main window's YarnCarrierPropertiesDialogService.
/// </summary>
public interface IYarnCarrierPropertiesDialogService : IMultipleDialogServiceBase<IYarnCompositionPropertiesDialog, IYarnCarrierViewModel>
{
}
