using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.CreateShapeFromPattern;

/// <summary>
/// Dialog that adds the missing shape symbols, opened by the AddMissingShapeSymbolsDialogService.
/// </summary>
public interface IAddMissingShapeSymbolsDialog : IDialogBase
{
}
