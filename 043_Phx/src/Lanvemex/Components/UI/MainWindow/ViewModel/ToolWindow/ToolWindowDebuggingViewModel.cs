using System;
using Lanvemex.Components.UI.ApplicationService.Services;
using Lanvemex.Components.UI.MainWindow.ViewModel.MainWindow;
using Lanvemex.Components.UI.VmControls.Common.DebuggingTreeView;

namespace Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindow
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
