/*
 * Shows shape line properties as a tool window, and on each activation ties DataContract to the
 * collection of the current single shape.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeLineProperties;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeLinePropertyViewModel : ToolWindowViewModelBase<ShapeLinePropertiesControlViewModel>, IToolWindowShapeLinePropertyViewModel
    {
        public ToolWindowShapeLinePropertyViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ShapeLinePropertiesControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.ShapeLineProperty, viewModel)
        {
        }

        public override void OnActivated()
        {
            // A null SingleShapeDataViewModel leaves DataContract null. Otherwise it becomes the
            // collection that shape belongs to.
            this.DataContract = this.ToolWindowContentViewModel.SingleShapeDataViewModel?.ShapeCollectionViewModel.ShapeCollection;
            base.OnActivated();
        }
    }
}
