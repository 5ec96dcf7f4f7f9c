using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.GoToLine;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the pattern "go to line" dialog
    /// </summary>
    public class GoToLineDialogService : SingleDialogServiceBase<IGoToLineDialog>, IGoToLineDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IGoToLineDialog CreateAndInitDialog()
        {
            // No initialization is needed. The single-instance handling is inherited.
            return DependencyInjectionFactory.GetInstance<IGoToLineDialog>();
        }
    }
}
