using Phx.Components.UI.Dialogs.Common.ProgressBar;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the ProcessProgressBarDialog (one dialog at a time); implemented by the main window's ProcessProgressBarDialogService.
/// </summary>
public interface IProcessProgressBarDialogService : ISingleDialogServiceBase<IProcessProgressBarDialog>
{
}
