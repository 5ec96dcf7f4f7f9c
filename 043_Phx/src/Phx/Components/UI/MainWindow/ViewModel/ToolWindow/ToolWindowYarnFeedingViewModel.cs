/*
 * Wraps the yarn feeding table control as a YarnFeeding tool window and extends cleanup so the
 * table's view model is cleaned up along with the window.
 */
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.YarnFeeding;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYarnFeedingViewModel : ToolWindowViewModelBase<TableYarnFeedingControlViewModel>
    {
        public ToolWindowYarnFeedingViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYarnFeedingControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YarnFeeding, viewModel)
        {
        }

        public override void Cleanup()
        {
            // Content is cleaned up only once it has been initialized, so a window whose table was
            // never set up skips that step. Base cleanup runs last in either case.
            if (IsViewModelInitialized)
            {
                ToolWindowContentViewModel.Cleanup();
            }

            base.Cleanup();
        }
    }
}
