using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Pattern.Mirroring;

/// <summary>
/// Mirroring dialog, opened by the MirroringDialogService.
/// </summary>
public interface IMirroringDialog : IDialogBase
{
}
