/*
 * Binds TableYcWidthControlViewModel to the YcWidth tool window type by handing the main window
 * view model and the content factory to the base class, with no added behavior.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.YcWidth;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYcWidthViewModel : ToolWindowViewModelBase<TableYcWidthControlViewModel>, IToolWindowYcWidthViewModel
    {
        public ToolWindowYcWidthViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYcWidthControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YcWidth, viewModel)
        {
        }
    }
}
