using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the select "InsertSelected" dialog.
    /// </summary>
    public class SelectionInsertDialogService : SingleDialogServiceBase<ISelectionInsertDialog>, ISelectionInsertDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override ISelectionInsertDialog CreateAndInitDialog()
        {
            // No initialization is needed beyond creation through the factory.
            return DependencyInjectionFactory.GetInstance<ISelectionInsertDialog>();
        }
    }
}
