/*
 * Supplies the per-data dialog for the multiple-dialog base. One knitting arrange element
 * properties dialog exists for each IModuleArrangementData, resolved from the dependency injection
 * factory and initialized with that data. The base then records it under the data, subscribes to
 * Closed and shows it.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the Module configuration dialog
    /// </summary>
    public class ModuleArrangementPropertiesDialogService : MultipleDialogServiceBase<IKnittingArrangeElementPropertiesDialog, IModuleArrangementData>, IModuleArrangementPropertiesDialogService
    {
        /// <summary>
        /// Creates and initializes the module configuration dialog
        /// </summary>
        protected override IKnittingArrangeElementPropertiesDialog CreateAndInitDialog(IModuleArrangementData data)
        {
            IKnittingArrangeElementPropertiesDialog dialog = DependencyInjectionFactory.GetInstance<IKnittingArrangeElementPropertiesDialog>();
            // Init has to happen here, because the base calls DoNonModal right after this method
            // returns.
            dialog.Init(data, false, null);
            return dialog;
        }
    }
}
