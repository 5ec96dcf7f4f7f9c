/*
 * Shows shape element properties as a tool window, and on activation sets DataContract to the
 * collection of the shape that owns the current element.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeElementProperties;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeElementPropertyViewModel : ToolWindowViewModelBase<ShapeElementPropertiesViewModel>, IToolWindowShapeElementPropertyViewModel
    {
        public ToolWindowShapeElementPropertyViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ShapeElementPropertiesViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.ShapeElementProperty, viewModel)
        {
        }

        public override void OnActivated()
        {
            // Only the element is null-checked, so with no element DataContract becomes null. With
            // an element present, its SingleShapeDataViewModel and the parts after it are expected
            // to be set.
            this.DataContract = this.ToolWindowContentViewModel.ShapeElementDataViewModel?.SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection;
            base.OnActivated();
        }
    }
}
