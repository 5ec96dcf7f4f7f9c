/*
 * Opens a quick single pattern action popup for each ISinglePatternDataViewModel through the
 * multiple-dialog base. The dialog is resolved from the dependency injection factory and
 * initialized with the view model. Because the constructor sets OpenByMousePosition, the base
 * passes true to DoNonModal for every popup this service opens.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.QuickSinglePatternAction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the quick single pattern action dialog. 
    /// </summary>
    public class QuickSinglePatternActionDialogService : MultipleDialogServiceBase<IQuickSinglePatternActionPopup, ISinglePatternDataViewModel>, IQuickSinglePatternActionDialogService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public QuickSinglePatternActionDialogService()
        {
            // Set once at construction, so every popup from this service is opened with the
            // mouse-position flag the base passes to DoNonModal.
            OpenByMousePosition = true;
        }

        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        protected override IQuickSinglePatternActionPopup CreateAndInitDialog(ISinglePatternDataViewModel data)
        {
            IQuickSinglePatternActionPopup dialog = DependencyInjectionFactory.GetInstance<IQuickSinglePatternActionPopup>();
            // Init runs before returning, because the base shows the popup immediately afterwards.
            dialog.Init(data);
            return dialog;
        }
    }
}
