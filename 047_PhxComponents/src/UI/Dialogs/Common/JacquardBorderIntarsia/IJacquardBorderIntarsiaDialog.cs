using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.JacquardBorderIntarsia;

/// <summary>
/// Dialog of the jacquard border intarsia, opened non-modal by the JacquardBorderIntarsiaDialogService.
/// </summary>
public interface IJacquardBorderIntarsiaDialog : IDialogBase
{
}
