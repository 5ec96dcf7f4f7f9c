using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.JacquardBorderBlock;

/// <summary>
/// Dialog of the jacquard border block, opened non-modal by the JacquardBorderBlockDialogService.
/// </summary>
public interface IJacquardBorderBlockDialog : IDialogBase
{
}
