using Phx.Components.UI.Dialogs.Pattern.OrderProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the OrderPropertiesDialog (dialog of several data items at once); implemented by the main window's OrderPropertiesDialogService.
/// </summary>
public interface IOrderPropertiesDialogService : IMultipleDialogServiceBase<IOrderPropertiesDialog, IOrderDataViewModel>
{
}
