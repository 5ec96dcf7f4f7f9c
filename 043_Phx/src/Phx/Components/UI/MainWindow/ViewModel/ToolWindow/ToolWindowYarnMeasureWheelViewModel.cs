/*
 * Makes the yarn measure wheel table control the content of a YarnMeasureWheel tool window. It
 * passes the main window view model and a content factory to the base and adds no behavior.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheel;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYarnMeasureWheelViewModel : ToolWindowViewModelBase<TableYarnMeasureWheelControlViewModel>, IToolWindowYarnMeasureWheelViewModel
    {
        public ToolWindowYarnMeasureWheelViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYarnMeasureWheelControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YarnMeasureWheel, viewModel)
        {
        }
    }
}
