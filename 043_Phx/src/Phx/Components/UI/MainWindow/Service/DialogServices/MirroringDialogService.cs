using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.Mirroring;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the Mirroring dialog.
    /// </summary>
    public class MirroringDialogService : SingleDialogServiceBase<IMirroringDialog>, IMirroringDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IMirroringDialog CreateAndInitDialog()
        {
            // Created without Init. Reuse and close tracking are inherited.
            return DependencyInjectionFactory.GetInstance<IMirroringDialog>();
        }
    }
}
