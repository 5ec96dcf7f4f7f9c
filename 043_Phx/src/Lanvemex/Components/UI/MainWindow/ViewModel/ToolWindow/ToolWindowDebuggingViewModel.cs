using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.DebuggingTreeView;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window Debugging
    /// </summary>
    public class ToolWindowDebuggingViewModel : ToolWindowViewModelBase<DebuggingTreeViewControlViewModel>, IToolWindowDebuggingViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowDebuggingViewModel(MainWindowViewModelBase mainWindowViewModel, Func<DebuggingTreeViewControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Debugging, viewModel)
        {
        }
    }
}
