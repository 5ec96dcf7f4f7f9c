/*
 * Creates one order properties dialog per IOrderDataViewModel for the multiple-dialog base. The
 * dialog is resolved through the dependency injection factory and initialized with the order view
 * model. The base tracks it and shows it.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.OrderProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the OrderProperties dialog.
    /// </summary>
    public class OrderPropertiesDialogService : MultipleDialogServiceBase<IOrderPropertiesDialog, IOrderDataViewModel>, IOrderPropertiesDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        protected override IOrderPropertiesDialog CreateAndInitDialog(IOrderDataViewModel orderDataViewModel)
        {
            IOrderPropertiesDialog dialog = DependencyInjectionFactory.GetInstance<IOrderPropertiesDialog>();
            // Init runs before returning, because the base shows the dialog right after this call.
            dialog.Init(orderDataViewModel);
            return dialog;
        }
    }
}
