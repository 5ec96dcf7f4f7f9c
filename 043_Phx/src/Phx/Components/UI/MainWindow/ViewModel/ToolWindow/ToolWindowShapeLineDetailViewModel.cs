/*
 * Hosts a shape line details view controller as a tool window, with content produced by the
 * supplied factory and no extra behaviour.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;
using Phx.Components.UI.Views;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowShapeLineDetailViewModel : ToolWindowViewModelBase<IShapeLineDetailsViewController>, IToolWindowShapeLineDetailViewModel
    {
        /// <summary>
        /// The content type is an interface, so what the window shows depends entirely on what the
        /// factory returns.
        /// </summary>
        public ToolWindowShapeLineDetailViewModel(MainWindowViewModelBase mainWindowViewModel, Func<IShapeLineDetailsViewController> controller)
            : base(mainWindowViewModel, ToolWindowType.ShapeLineDetail, controller)
        {
        }
    }
}
