/*
 * Supplies the pattern element properties dialog that the multiple-dialog base keeps for each
 * IPatternElementLocalViewModel. The dialog is resolved from the dependency injection factory and
 * initialized with that view model. The base class then stores it, subscribes to Closed and
 * displays it.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.PatternElement.PatternElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the pattern element "PatternElementProperties" dialog
    /// </summary>
    public class PatternElementPropertiesDialogService : MultipleDialogServiceBase<IPatternElementPropertiesDialog, IPatternElementLocalViewModel>, IPatternElementPropertiesDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IPatternElementPropertiesDialog CreateAndInitDialog(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            IPatternElementPropertiesDialog dialog = DependencyInjectionFactory.GetInstance<IPatternElementPropertiesDialog>();
            // The dialog is initialized here because the base displays it as soon as this method
            // returns.
            dialog.Init(patternElementLocalViewModel, false, null);

            return dialog;
        }
    }
}
