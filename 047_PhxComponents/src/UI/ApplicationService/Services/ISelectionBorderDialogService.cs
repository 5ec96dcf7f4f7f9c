using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the SelectionBorderDialog (one dialog at a time); implemented by the main window's SelectionBorderDialogService.
/// </summary>
public interface ISelectionBorderDialogService : ISingleDialogServiceBase<ISelectionBorderDialog>
{
}
