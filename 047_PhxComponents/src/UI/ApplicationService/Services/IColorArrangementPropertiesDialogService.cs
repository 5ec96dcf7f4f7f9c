using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.Dialogs.ColorArrangeElement.ColorArrangeElementProperties;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the ColorArrangeElementPropertiesDialog (dialog of several data items at once); implemented by the main window's ColorArrangementPropertiesDialogService.
/// </summary>
public interface IColorArrangementPropertiesDialogService : IMultipleDialogServiceBase<IColorArrangeElementPropertiesDialog, IColorArrangementData>
{
}
