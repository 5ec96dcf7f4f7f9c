using System;
using Lanvemex.Components.UI.ApplicationService.Services;
using Lanvemex.Components.UI.MainWindow.ViewModel.MainWindow;
using Lanvemex.Components.UI.VmControls.Common.GlobalStatusMonitor;

namespace Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindow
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
