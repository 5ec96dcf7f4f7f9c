/*
 * Hosts the Kw shape data configuration as a tool window, creating its content from the shape
 * collection given at construction.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeKwConfigurationViewModel : ToolWindowViewModelBase<ShapeDataKwConfigurationViewModel>, IToolWindowShapeKwConfigurationViewModel
    {
        /// <summary>
        /// The base receives a factory rather than an instance, and that factory closes over
        /// shapeCollectionViewModel.
        /// </summary>
        public ToolWindowShapeKwConfigurationViewModel(MainWindowViewModelBase mainWindowViewModelBase, IShapeCollectionViewModel shapeCollectionViewModel)
            : base(mainWindowViewModelBase, ToolWindowType.ShapeKwConfiguration, () => new ShapeDataKwConfigurationViewModel(shapeCollectionViewModel))
        {
        }
    }
}
