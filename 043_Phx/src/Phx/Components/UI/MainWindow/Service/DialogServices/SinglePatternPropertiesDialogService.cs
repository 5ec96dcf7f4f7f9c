/*
 * Supplies the factory step for MultipleDialogServiceBase, using single pattern data view models
 * as the data type. Each call resolves a fresh single pattern properties dialog from the
 * dependency injection factory. It then initialises the dialog with the given pattern data and
 * returns it.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Pattern.SinglePatternProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class SinglePatternPropertiesDialogService : MultipleDialogServiceBase<ISinglePatternPropertiesDialog, ISinglePatternDataViewModel>, ISinglePatternPropertiesDialogService
    {
        /// <summary>
        /// Creates a Dialog instance and initializes it.
        /// </summary>
        /// <returns>ISinglePatternPropertiesDialog</returns>
        protected override ISinglePatternPropertiesDialog CreateAndInitDialog(ISinglePatternDataViewModel data)
        {
            var d = GetInstance<ISinglePatternPropertiesDialog>();
            d.Init(data);
            return d;
        }
    }
}
