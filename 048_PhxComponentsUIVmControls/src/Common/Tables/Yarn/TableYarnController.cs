/*
 * Builds the yarn table view and its view model as a pair, binding them through DataContext in
 * Init and dropping both in Cleanup.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Yarn;

public class TableYarnController
{
    private TableYarnControl? view;
    private TableYarnControlViewModel? viewModel;

    /// <summary>
    /// Null until Init runs, and again after Cleanup.
    /// </summary>
    public FrameworkElement View => view!;

    public void Init(ITableYarnViewModel tableYarnViewModel)
    {
        view = new TableYarnControl();
        viewModel = new TableYarnControlViewModel(tableYarnViewModel);
        view.DataContext = viewModel;
    }

    public void Cleanup()
    {
        // Throws if Init was never called.
        viewModel!.Cleanup();
        viewModel = null;
        view = null;
    }
}
