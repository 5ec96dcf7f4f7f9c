/*
 * Builds the knitting element properties dialog that the multiple-dialog base keeps for each
 * IModuleData value. The dialog is resolved from the dependency injection factory and initialized
 * with the module data. The base class then stores it by that data and shows it.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.KnittingElement.KnittingElementProperties;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the KnittingElementProperties dialog
    /// </summary>
    public class KnittingElementPropertiesDialogService : MultipleDialogServiceBase<IKnittingElementPropertiesDialog, IModuleData>, IKnittingElementPropertiesDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog
        /// </summary>
        protected override IKnittingElementPropertiesDialog CreateAndInitDialog(IModuleData data)
        {
            IKnittingElementPropertiesDialog dialog = DependencyInjectionFactory.GetInstance<IKnittingElementPropertiesDialog>();
            // The dialog is initialized before being returned, since the base displays it
            // immediately afterwards.
            dialog.Init(data, null);

            return dialog;
        }
    }
}
