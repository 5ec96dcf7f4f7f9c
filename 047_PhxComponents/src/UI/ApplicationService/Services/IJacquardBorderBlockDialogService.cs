using Phx.Components.UI.Dialogs.Common.JacquardBorderBlock;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the JacquardBorderBlockDialog (one dialog at a time); implemented by the main window's JacquardBorderBlockDialogService.
/// </summary>
public interface IJacquardBorderBlockDialogService : ISingleDialogServiceBase<IJacquardBorderBlockDialog>
{
}
