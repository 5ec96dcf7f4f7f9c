using Phx.Components.UI.Dialogs.Pattern.Mirroring;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the MirroringDialog (one dialog at a time); implemented by the main window's MirroringDialogService.
/// </summary>
public interface IMirroringDialogService : ISingleDialogServiceBase<IMirroringDialog>
{
}
