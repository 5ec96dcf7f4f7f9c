/*
 * Shows the racking correction table as a tool window and, whenever it is activated, makes that
 * table the data contract the transaction manager works on.
 */
using Phx.Components.Base.Tools.Guid;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.RackingCorrection;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowRackingCorrectionViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableRackingCorrectionControlViewModel> viewModel) : ToolWindowViewModelBase<TableRackingCorrectionControlViewModel>(mainWindowViewModel, ToolWindowType.RackingCorrection, viewModel), IToolWindowRackingCorrectionViewModel
{
    public override void OnActivated()
    {
        // The data table is set as active before base activation runs; the null-forgiving operator
        // means DataTable is expected to be set by then.
        DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = ToolWindowContentViewModel.TableBaseViewModel.DataTable!;
        base.OnActivated();
    }
}
