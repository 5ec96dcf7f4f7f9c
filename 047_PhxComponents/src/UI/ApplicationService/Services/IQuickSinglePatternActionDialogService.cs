using Phx.Components.UI.Dialogs.Pattern.QuickSinglePatternAction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the QuickSinglePatternActionPopup (dialog of several data items at once); implemented by the main window's QuickSinglePatternActionDialogService.
/// </summary>
public interface IQuickSinglePatternActionDialogService : IMultipleDialogServiceBase<IQuickSinglePatternActionPopup, ISinglePatternDataViewModel>
{
}
