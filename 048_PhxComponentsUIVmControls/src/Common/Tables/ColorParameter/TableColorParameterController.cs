/*
 * Owns one table view and its view model. Init builds both and sets the view model as the view's
 * DataContext, and Cleanup calls the view model's Cleanup before both references are dropped.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Phx.Components.ViewModelFactory.PatternProject.ActionModule;
using Phx.Components.ViewModelFactory.PatternProject.CustomTabProject;
using Phx.Components.ViewModelFactory.PatternProject.ProjectView;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

public class TableColorParameterController
{
    private TableColorParameterControl view;
    private TableColorParameterControlViewModel viewModel;

    public FrameworkElement View
    {
        get { return view; }
    }

    public void Cleanup()
    {
        // Cleanup expects Init to have run first, since it dereferences the view model; afterwards
        // View returns null until Init runs again.
        viewModel.Cleanup();
        viewModel = null;
        view = null;
    }

    public void Init(ITableColorParameterViewModel tableColorParameterViewModel)
    {
        view = new TableColorParameterControl();

        viewModel = new TableColorParameterControlViewModel(tableColorParameterViewModel);
        view.DataContext = viewModel;
    }
}
