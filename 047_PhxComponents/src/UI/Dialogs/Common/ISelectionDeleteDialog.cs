using System.Runtime.InteropServices;

using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Dialog that deletes the selection, opened by the SelectionDeleteDialogService.
/// </summary>
[Guid("36F87047-4D7B-4433-A30B-F059990525F5")]
public interface ISelectionDeleteDialog : IDialogBase
{
}
