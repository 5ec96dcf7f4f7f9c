/*
 * Hosts the shape data configuration as a tool window, building its content from the shape
 * collection given at construction.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeConfigurationViewModel : ToolWindowViewModelBase<ShapeDataConfigurationViewModel>, IToolWindowShapeConfigurationViewModel
    {
        /// <summary>
        /// The lambda captures shapeCollectionViewModel, so any content the base creates through it
        /// is bound to that same collection.
        /// </summary>
        public ToolWindowShapeConfigurationViewModel(MainWindowViewModelBase mainWindowViewModelBase, IShapeCollectionViewModel shapeCollectionViewModel)
            : base(mainWindowViewModelBase, ToolWindowType.ShapeConfiguration, () => new ShapeDataConfigurationViewModel(shapeCollectionViewModel))
        {
        }
    }
}
