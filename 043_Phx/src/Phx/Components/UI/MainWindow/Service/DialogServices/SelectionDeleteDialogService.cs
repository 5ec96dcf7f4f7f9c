using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the select "DeleteSelected" dialog.
    /// </summary>
    public class SelectionDeleteDialogService : SingleDialogServiceBase<ISelectionDeleteDialog>, ISelectionDeleteDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override ISelectionDeleteDialog CreateAndInitDialog()
        {
            // Created without Init. Reuse and close tracking are inherited.
            return DependencyInjectionFactory.GetInstance<ISelectionDeleteDialog>();
        }
    }
}
