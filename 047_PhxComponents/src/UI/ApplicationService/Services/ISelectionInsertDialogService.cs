using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the SelectionInsertDialog (one dialog at a time); implemented by the main window's SelectionInsertDialogService.
/// </summary>
public interface ISelectionInsertDialogService : ISingleDialogServiceBase<ISelectionInsertDialog>
{
}
