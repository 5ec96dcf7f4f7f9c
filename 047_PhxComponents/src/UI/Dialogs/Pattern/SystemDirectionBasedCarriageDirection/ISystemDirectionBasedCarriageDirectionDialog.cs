using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Pattern.SystemDirectionBasedCarriageDirection;

/// <summary>
/// Dialog that sets the carriage directions from the system directions, opened by the SystemDirectionBasedCarriageDirectionDialogService.
/// </summary>
public interface ISystemDirectionBasedCarriageDirectionDialog : IDialogBase
{
}
