/*
 * Creates yarn type properties dialogs for yarn type view models under MultipleDialogServiceBase.
 * Each dialog is resolved from the dependency injection factory and initialised with the yarn type
 * plus fixed extra arguments.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service class for YarnType Properties dialog.
    /// </summary>
    public class YarnTypePropertiesDialogService : MultipleDialogServiceBase<IYarnTypePropertiesDialog, IYarnTypeViewModel>, IYarnTypePropertiesDialogService
    {
        /// <summary>
        /// Constr
        /// </summary>
        /// <param name="dialogContainerService"></param>
        public YarnTypePropertiesDialogService(DialogContainerService dialogContainerService)
        {
            DialogContainerService = dialogContainerService;
        }

        public DialogContainerService DialogContainerService { get; }

        /// <summary>
        /// Creates a Dialog instance and initializes it.
        /// </summary>
        /// <returns>IYarnTypePropertiesDialog</returns>
        protected override IYarnTypePropertiesDialog CreateAndInitDialog(IYarnTypeViewModel data)
        {
            var yarnPropertiesDialog = GetInstance<IYarnTypePropertiesDialog>();
            // Both flags are false and the last argument is null for every dialog, the same fixed
            // values the texture service passes.
            yarnPropertiesDialog.Init(data, false, false, null);
            return yarnPropertiesDialog;
        }

        /// <summary>
        /// With this empty override, closing a yarn type dialog runs no cleanup, unlike the texture
        /// service, which calls ICleanup.Cleanup on close.
        /// </summary>
        protected override void DialogClosed(IYarnTypeViewModel data, IYarnTypePropertiesDialog dialog)
        {
        }
    }
}
