using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Pattern.GoToLine;

/// <summary>
/// Dialog that moves the view to a row, opened by the GoToLineDialogService.
/// </summary>
public interface IGoToLineDialog : IDialogBase
{
}
