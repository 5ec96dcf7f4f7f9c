using Phx.Components.UI.Dialogs.Pattern.Argyle;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the ArgyleDialog (one dialog at a time); implemented by the main window's ArgyleDialogService.
/// </summary>
public interface IArgyleDialogService : ISingleDialogServiceBase<IArgyleDialog>
{
}
