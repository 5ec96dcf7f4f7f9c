/*
 * Makes the yarn-to-color assignment table control the content of a YarnToColorAssignment tool
 * window. The main window view model and the content factory go to the base class, and nothing
 * else is added.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.YarnToColorAssignmentRef;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYarnToColorAssignmentViewModel : ToolWindowViewModelBase<TableYarnToColorAssignmentControlViewModel>, IToolWindowYarnToColorAssignmentViewModel
    {
        public ToolWindowYarnToColorAssignmentViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYarnToColorAssignmentControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YarnToColorAssignment, viewModel)
        {
        }
    }
}
