/*
 * Creates the sintral print table view and its view model from a table view model, then links them
 * through DataContext. Init must run before View or Cleanup is used, because both fields start
 * null. Cleanup releases both references afterwards.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;

namespace Phx.Components.UI.VmControls.Common.Tables.SintralPrint;

public class TableSintralPrintController
{
    private TableSintralPrintControl view;
    private TableSintralPrintControlViewModel viewModel;

    public FrameworkElement View => view;

    public void Init(ITableSintralPrintViewModel tableSintralPrintViewModel)
    {
        view = new TableSintralPrintControl();

        viewModel = new TableSintralPrintControlViewModel(tableSintralPrintViewModel);

        view.DataContext = viewModel;
    }

    public void Cleanup()
    {
        viewModel.Cleanup();
        viewModel = null;
        view = null;
    }
}
