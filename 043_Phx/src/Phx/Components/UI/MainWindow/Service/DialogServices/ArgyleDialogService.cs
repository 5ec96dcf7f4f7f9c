using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.Argyle;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the pattern "Argyle" dialog
    /// </summary>
    public class ArgyleDialogService : SingleDialogServiceBase<IArgyleDialog>, IArgyleDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IArgyleDialog CreateAndInitDialog()
        {
            // Plain creation with no Init. Open, reuse and close tracking come from the base
            // class.
            return DependencyInjectionFactory.GetInstance<IArgyleDialog>();
        }
    }
}
