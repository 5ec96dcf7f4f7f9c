using Phx.Components.UI.Dialogs.Common.MultiplySwitchableCycles;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the MultiplySwitchableCyclesDialog (one dialog at a time); implemented by the main window's MultiplySwitchableCyclesDialogService.
/// </summary>
public interface IMultiplySwitchableCyclesDialogService : ISingleDialogServiceBase<IMultiplySwitchableCyclesDialog>
{
}
