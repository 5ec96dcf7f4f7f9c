using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.GlobalStatusMonitor;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window GlobalStatusMonitor.
    /// </summary>
    public class ToolWindowGlobalStatusMonitorViewModel : ToolWindowViewModelBase<GlobalStatusMonitorViewModel>, IToolWindowGlobalStatusMonitorViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowGlobalStatusMonitorViewModel(MainWindowViewModelBase mainWindowViewModel, Func<GlobalStatusMonitorViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.GlobalStatusMonitor, viewModel)
        {
        }
    }
}
