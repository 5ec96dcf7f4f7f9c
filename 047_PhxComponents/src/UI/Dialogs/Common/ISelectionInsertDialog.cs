using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Dialog that inserts into the selection, opened by the SelectionInsertDialogService.
/// </summary>
[Guid("ADC4E033-D23D-49E8-91E8-4008E02DFF93")]
public interface ISelectionInsertDialog : IDialogBase
{
}
