using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.Dialogs.KnittingElement.KnittingElementProperties;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the KnittingElementPropertiesDialog (dialog of several data items at once); implemented by the main window's KnittingElementPropertiesDialogService.
/// </summary>
public interface IKnittingElementPropertiesDialogService : IMultipleDialogServiceBase<IKnittingElementPropertiesDialog, IModuleData>
{
}
