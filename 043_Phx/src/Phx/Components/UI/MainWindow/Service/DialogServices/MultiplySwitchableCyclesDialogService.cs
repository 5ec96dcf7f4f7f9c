using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common.MultiplySwitchableCycles;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the MultiplySwitchableCycles dialog
    /// </summary>
    public class MultiplySwitchableCyclesDialogService : SingleDialogServiceBase<IMultiplySwitchableCyclesDialog>, IMultiplySwitchableCyclesDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IMultiplySwitchableCyclesDialog CreateAndInitDialog()
        {
            // Set inside the factory method, so it is already true when the base class opens this
            // dialog.
            OpenByMousePosition = true;

            // No Init is needed for this dialog.
            return DependencyInjectionFactory.GetInstance<IMultiplySwitchableCyclesDialog>();
        }
    }
}
