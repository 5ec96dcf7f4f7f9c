/*
 * Hosts the shape list view model as the shape tool window, with all behaviour left to the base
 * class.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeList;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeViewModel : ToolWindowViewModelBase<ShapeListViewModel>, IToolWindowShapeViewModel
    {
        public ToolWindowShapeViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ShapeListViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Shape, viewModel)
        {
        }
    }
}
