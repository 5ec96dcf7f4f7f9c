/*
 * Keeps one system direction based carriage direction dialog open at a time; the dialog is
 * resolved from the dependency injection factory with no Init call.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.SystemDirectionBasedCarriageDirection;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class SystemDirectionBasedCarriageDirectionDialogService : SingleDialogServiceBase<ISystemDirectionBasedCarriageDirectionDialog>, ISystemDirectionBasedCarriageDirectionDialogService
    {
        protected override ISystemDirectionBasedCarriageDirectionDialog CreateAndInitDialog()
        {
            // SingleDialogServiceBase reads OpenByMousePosition right after this method returns,
            // so setting it here places the dialog at the mouse position.
            OpenByMousePosition = true;
            return GetInstance<ISystemDirectionBasedCarriageDirectionDialog>();
        }
    }
}
