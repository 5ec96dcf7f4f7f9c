using Phx.Components.UI.Dialogs.Pattern.SinglePatternProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the SinglePatternPropertiesDialog (dialog of several data items at once); implemented by the main window's SinglePatternPropertiesDialogService.
/// </summary>
public interface ISinglePatternPropertiesDialogService : IMultipleDialogServiceBase<ISinglePatternPropertiesDialog, ISinglePatternDataViewModel>
{
}
