/*
 * Presents the Yci table control as a Yci tool window. Whenever the window is activated, it makes
 * its table's data the transaction manager's active data contract.
 */
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.Yci;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYciViewModel : ToolWindowViewModelBase<TableYciControlViewModel>, IToolWindowYciViewModel
    {
        public ToolWindowYciViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYciControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Yci, viewModel)
        {
        }

        public override void OnActivated()
        {
            // The transaction manager is fetched from the dependency injection factory on each
            // activation and pointed at this table's DataTable before base activation runs.
            // Switching between such table windows therefore moves the active contract to the one
            // just activated.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = ToolWindowContentViewModel.TableBaseViewModel.DataTable;

            base.OnActivated();
        }
    }
}
