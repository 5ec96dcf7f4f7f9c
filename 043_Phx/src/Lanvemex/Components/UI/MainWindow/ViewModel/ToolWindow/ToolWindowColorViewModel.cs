using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window Colors.
    /// </summary>
    public class ToolWindowColorViewModel : ToolWindowViewModelBase<TableColorControlViewModel>, IToolWindowColorViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowColorViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableColorControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Color, viewModel)
        {
        }
    }
}
