using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the SelectionDeleteDialog (one dialog at a time); implemented by the main window's SelectionDeleteDialogService.
/// </summary>
public interface ISelectionDeleteDialogService : ISingleDialogServiceBase<ISelectionDeleteDialog>
{
}
