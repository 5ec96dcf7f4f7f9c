using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Dialog that inserts into the selection, opened by the SelectionInsertDialogService.
/// </summary>
public interface ISelectionInsertDialog : IDialogBase
{
}
