using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the selection border dialog
    /// </summary>
    public class SelectionBorderDialogService : SingleDialogServiceBase<ISelectionBorderDialog>, ISelectionBorderDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override ISelectionBorderDialog CreateAndInitDialog()
        {
            // No Init is needed. Single-instance handling comes from the base class.
            return DependencyInjectionFactory.GetInstance<ISelectionBorderDialog>();
        }
    }
}
