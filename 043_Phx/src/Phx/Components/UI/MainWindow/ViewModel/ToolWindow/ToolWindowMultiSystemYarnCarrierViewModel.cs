/*
 * Shows the multi-system yarn carrier table as a tool window and extends cleanup to also release
 * the table content.
 */
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.MultiSystemYarnCarrier;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowMultiSystemYarnCarrierViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableMultiSystemYarnCarrierControlViewModel> viewModel) : ToolWindowViewModelBase<TableMultiSystemYarnCarrierControlViewModel>(mainWindowViewModel, ToolWindowType.MultiSystemYarnCarrier, viewModel)
{
    public override void Cleanup()
    {
        // The content is cleaned up only if it was initialized; base cleanup runs in both cases.
        if (IsViewModelInitialized)
        {
            this.ToolWindowContentViewModel.Cleanup();
        }
        base.Cleanup();
    }
}
