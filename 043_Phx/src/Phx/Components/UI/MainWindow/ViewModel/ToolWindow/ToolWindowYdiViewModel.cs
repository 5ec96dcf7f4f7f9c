/*
 * Presents the Ydi table control as a Ydi tool window. On every activation it hands its table's
 * data to the transaction manager as the active data contract.
 */
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.Ydi;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYdiViewModel : ToolWindowViewModelBase<TableYdiControlViewModel>, IToolWindowYdiViewModel
    {
        public ToolWindowYdiViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYdiControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Ydi, viewModel)
        {
        }

        public override void OnActivated()
        {
            // The active data contract is replaced with this table's DataTable before
            // base.OnActivated runs, so the contract moves to this table each time this window is
            // activated.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = ToolWindowContentViewModel.TableBaseViewModel.DataTable;

            base.OnActivated();
        }
    }
}
