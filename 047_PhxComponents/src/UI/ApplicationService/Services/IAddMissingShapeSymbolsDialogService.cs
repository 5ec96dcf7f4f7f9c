using Phx.Components.UI.Dialogs.Shape.CreateShapeFromPattern;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the AddMissingShapeSymbolsDialog (one dialog at a time); implemented by the main window's AddMissingShapeSymbolsDialogService.
/// </summary>
public interface IAddMissingShapeSymbolsDialogService : ISingleDialogServiceBase<IAddMissingShapeSymbolsDialog>
{
}
