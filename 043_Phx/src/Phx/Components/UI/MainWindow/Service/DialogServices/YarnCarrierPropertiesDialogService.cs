/*
 * Creates yarn composition properties dialogs for yarn carrier view models, working under
 * MultipleDialogServiceBase. Each dialog is resolved from the dependency injection factory and
 * initialised with the carrier it edits.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class YarnCarrierPropertiesDialogService : MultipleDialogServiceBase<IYarnCompositionPropertiesDialog, IYarnCarrierViewModel>, IYarnCarrierPropertiesDialogService
    {
        /// <summary>
        /// Constr
        /// </summary>
        /// <param name="dialogContainerService"></param>
        public YarnCarrierPropertiesDialogService(DialogContainerService dialogContainerService)
        {
            DialogContainerService = dialogContainerService;
        }

        public DialogContainerService DialogContainerService { get; }

        /// <summary>
        /// Creates a Dialog instance and initializes it.
        /// </summary>
        /// <returns>IYarnCompositionPropertiesDialog</returns>
        protected override IYarnCompositionPropertiesDialog CreateAndInitDialog(IYarnCarrierViewModel data)
        {
            var yarnPropertiesDialog = GetInstance<IYarnCompositionPropertiesDialog>();
            // Each carrier gets its own freshly resolved dialog instance bound to that carrier.
            yarnPropertiesDialog.Init(data);
            return yarnPropertiesDialog;
        }

        /// <summary>
        /// This empty override replaces the base close hook, so closing a carrier dialog runs no
        /// extra step beyond whatever the base class itself does.
        /// </summary>
        protected override void DialogClosed(IYarnCarrierViewModel data, IYarnCompositionPropertiesDialog dialog)
        {
        }
    }
}
