using Phx.Components.UI.Dialogs.Common.JacquardBorderIntarsia;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the JacquardBorderIntarsiaDialog (one dialog at a time); implemented by the main window's JacquardBorderIntarsiaDialogService.
/// </summary>
public interface IJacquardBorderIntarsiaDialogService : ISingleDialogServiceBase<IJacquardBorderIntarsiaDialog>
{
}
