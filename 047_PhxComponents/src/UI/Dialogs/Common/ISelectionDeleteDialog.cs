using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Dialog that deletes the selection, opened by the SelectionDeleteDialogService.
/// </summary>
public interface ISelectionDeleteDialog : IDialogBase
{
}
