/*
 * Shows shape mark properties as a tool window, and on each activation points DataContract at the
 * current single shape's collection.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeMarkProperties;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeMarkPropertyViewModel : ToolWindowViewModelBase<ShapeMarkPropertiesViewModel>, IToolWindowShapeMarkPropertyViewModel
    {
        public ToolWindowShapeMarkPropertyViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ShapeMarkPropertiesViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.ShapeMarkProperty, viewModel)
        {
        }

        public override void OnActivated()
        {
            // With no current single shape, the null-conditional chain sets DataContract to null.
            this.DataContract = this.ToolWindowContentViewModel.SingleShapeDataViewModel?.ShapeCollectionViewModel.ShapeCollection;
            base.OnActivated();
        }
    }
}
