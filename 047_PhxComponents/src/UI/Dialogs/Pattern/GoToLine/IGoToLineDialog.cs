using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Pattern.GoToLine;

/// <summary>
/// Dialog that moves the view to a row, opened by the GoToLineDialogService.
/// </summary>
[Guid("B163A09B-56B0-41AF-A5CC-D5CFC22888F2")]
public interface IGoToLineDialog : IDialogBase
{
}
