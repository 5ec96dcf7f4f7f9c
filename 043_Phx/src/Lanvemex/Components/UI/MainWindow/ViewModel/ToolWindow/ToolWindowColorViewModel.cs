using System;
using Lanvemex.Components.UI.ApplicationService.Services;
using Lanvemex.Components.UI.MainWindow.ViewModel.MainWindow;
using Lanvemex.Components.UI.VmControls.Common.Tables;

namespace Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindow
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
