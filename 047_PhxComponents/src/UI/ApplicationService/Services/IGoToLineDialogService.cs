using Phx.Components.UI.Dialogs.Pattern.GoToLine;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the GoToLineDialog (one dialog at a time); implemented by the main window's GoToLineDialogService.
/// </summary>
public interface IGoToLineDialogService : ISingleDialogServiceBase<IGoToLineDialog>
{
}
