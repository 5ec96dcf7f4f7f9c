using System.Runtime.InteropServices;

using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Dialog that sets a border around the selection, opened by the SelectionBorderDialogService.
/// </summary>
[Guid("CA0DE465-4C21-482C-A45B-2D305C0224CF")]
public interface ISelectionBorderDialog : IDialogBase
{
}
