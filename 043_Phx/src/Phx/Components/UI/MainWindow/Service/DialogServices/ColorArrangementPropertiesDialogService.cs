/*
 * Supplies the creation step for the keyed multiple-dialog base. Each IColorArrangementData value
 * gets its own color arrangement properties dialog, resolved from the dependency injection factory
 * and initialized with that data. The base class then stores it, subscribes to it and shows it.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.ColorArrangeElement.ColorArrangeElementProperties;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the "color arrangement properties" dialog
    /// </summary>
    public class ColorArrangementPropertiesDialogService : MultipleDialogServiceBase<IColorArrangeElementPropertiesDialog, IColorArrangementData>, IColorArrangementPropertiesDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IColorArrangeElementPropertiesDialog CreateAndInitDialog(IColorArrangementData data)
        {
            IColorArrangeElementPropertiesDialog dialog = DependencyInjectionFactory.GetInstance<IColorArrangeElementPropertiesDialog>();
            // The dialog must be initialized here, before it is returned, because the base shows
            // it right after this method returns.
            dialog.Init(data, false, null);

            return dialog;
        }
    }
}
