using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Dialog that sets a border around the selection, opened by the SelectionBorderDialogService.
/// </summary>
public interface ISelectionBorderDialog : IDialogBase
{
}
