using Phx.Components.UI.Dialogs.Pattern.PlatingBorder;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the PlatingBorderDialog (one dialog at a time); implemented by the main window's PlatingBorderDialogService.
/// </summary>
public interface IPlatingBorderDialogService : ISingleDialogServiceBase<IPlatingBorderDialog>
{
}
