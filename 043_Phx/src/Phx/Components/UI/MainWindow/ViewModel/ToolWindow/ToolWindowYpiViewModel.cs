/*
 * Presents the Ypi table control as a Ypi tool window. On each activation it makes the table's
 * data the transaction manager's active data contract.
 */
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.Ypi;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYpiViewModel : ToolWindowViewModelBase<TableYpiControlViewModel>, IToolWindowYpiViewModel
    {
        public ToolWindowYpiViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYpiControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Ypi, viewModel)
        {
        }

        public override void OnActivated()
        {
            // The transaction manager is resolved on every activation rather than stored, and it
            // receives this table's DataTable before the base activation logic runs.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = ToolWindowContentViewModel.TableBaseViewModel.DataTable;

            base.OnActivated();
        }
    }
}
