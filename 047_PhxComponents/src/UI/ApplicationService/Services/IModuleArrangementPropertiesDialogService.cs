using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the KnittingArrangeElementPropertiesDialog (dialog of several data items at once); implemented by the main window's ModuleArrangementPropertiesDialogService.
/// </summary>
public interface IModuleArrangementPropertiesDialogService : IMultipleDialogServiceBase<IKnittingArrangeElementPropertiesDialog, IModuleArrangementData>
{
}
