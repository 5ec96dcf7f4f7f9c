using Phx.Components.UI.Dialogs.Pattern.SystemDirectionBasedCarriageDirection;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the SystemDirectionBasedCarriageDirectionDialog (one dialog at a time); implemented by the main window's SystemDirectionBasedCarriageDirectionDialogService.
/// </summary>
public interface ISystemDirectionBasedCarriageDirectionDialogService : ISingleDialogServiceBase<ISystemDirectionBasedCarriageDirectionDialog>
{
}
