using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.PlatingBorder;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the Plating Border dialog
    /// </summary>
    public class PlatingBorderDialogService : SingleDialogServiceBase<IPlatingBorderDialog>, IPlatingBorderDialogService
    {

        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IPlatingBorderDialog CreateAndInitDialog()
        {
            // Unlike the other single-dialog services, this one needs Init after creation.
            IPlatingBorderDialog dialog = DependencyInjectionFactory.GetInstance<IPlatingBorderDialog>();
            // Init runs once, before the base class shows the window.
            dialog.Init();

            return dialog;
        }
    }
}
