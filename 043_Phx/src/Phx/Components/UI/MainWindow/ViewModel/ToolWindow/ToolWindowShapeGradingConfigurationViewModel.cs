/*
 * Hosts shape grading configuration as a tool window, with content built for the shape collection
 * supplied to the constructor.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeGradingConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeGradingConfigurationViewModel : ToolWindowViewModelBase<ShapeGradingConfigurationViewModel>, IToolWindowShapeGradingConfigurationViewModel
    {
        /// <summary>
        /// The lambda captures the collection view model, so each content instance the base creates
        /// is bound to that same collection.
        /// </summary>
        public ToolWindowShapeGradingConfigurationViewModel(MainWindowViewModelBase mainWindowViewModelBase, IShapeCollectionViewModel shapeCollectionViewModel)
            : base(mainWindowViewModelBase, ToolWindowType.ShapeGradingConfiguration, () => new ShapeGradingConfigurationViewModel(shapeCollectionViewModel))
        {
        }
    }
}
