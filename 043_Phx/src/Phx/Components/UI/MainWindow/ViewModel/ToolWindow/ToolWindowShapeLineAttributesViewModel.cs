/*
 * Shows shape line attributes as a tool window, and on each activation ties DataContract to the
 * collection of the content's current single shape.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeLineAttributesViewModel : ToolWindowViewModelBase<ShapeLineAttributeViewModel>, IToolWindowShapeLineAttributesViewModel
    {
        public ToolWindowShapeLineAttributesViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ShapeLineAttributeViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.ShapeLineAttributes, viewModel)
        {
        }

        public override void OnActivated()
        {
            // When the content has no single shape, DataContract becomes null. Otherwise it is
            // that shape's collection.
            this.DataContract = this.ToolWindowContentViewModel.SingleShapeDataViewModel?.ShapeCollectionViewModel.ShapeCollection;
            base.OnActivated();
        }
    }
}
