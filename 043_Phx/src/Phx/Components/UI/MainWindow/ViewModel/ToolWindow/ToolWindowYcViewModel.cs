/*
 * Binds TableYcControlViewModel to the Yc tool window type through the base class, which receives
 * the main window view model and the content factory. Nothing else is added here.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.Yc;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYcViewModel : ToolWindowViewModelBase<TableYcControlViewModel>, IToolWindowYcViewModel
    {
        public ToolWindowYcViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYcControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Yc, viewModel)
        {
        }
    }
}
