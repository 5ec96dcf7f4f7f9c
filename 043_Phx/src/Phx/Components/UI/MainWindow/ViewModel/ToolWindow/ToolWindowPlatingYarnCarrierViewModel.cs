/*
 * Shows the plating yarn carrier table as a tool window and extends cleanup to release the table
 * content.
 */
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.PlatingYarnCarrier;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowPlatingYarnCarrierViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TablePlatingYarnCarrierControlViewModel> viewModel) : ToolWindowViewModelBase<TablePlatingYarnCarrierControlViewModel>(mainWindowViewModel, ToolWindowType.PlatingYarnCarrier, viewModel)
{
    public override void Cleanup()
    {
        // The content is cleaned up only if it was initialized; base cleanup always runs.
        if (IsViewModelInitialized)
        {
            this.ToolWindowContentViewModel.Cleanup();
        }
        base.Cleanup();
    }
}
