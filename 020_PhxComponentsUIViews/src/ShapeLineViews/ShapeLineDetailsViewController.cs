using System.Windows;

using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Views;
using Phx.DI;

namespace Phx.Components.UI.Controls.EditorsAndViewer.ShapeLineViews;

/// <summary>
/// The singleton behind the shape line details tool window (IShapeLineDetailsViewController, which
/// the main window asks the container for): it owns the details view model and its view, and opens
/// and closes the tool window through the tool window manager.
/// </summary>
public class ShapeLineDetailsViewController : ToolWindowContentViewModelBase, IShapeLineDetailsViewController
{
    private ShapeLineDetailsViewModel viewModel;

    public FrameworkElement View { get; private set; }

    /// <summary>
    /// Builds the view model and the view once; later calls keep them.
    /// </summary>
    public void Init()
    {
        if (viewModel != null)
            return;
        viewModel = new ShapeLineDetailsViewModel(new ActionCommand(Close));
        View = new ShapeLineDetailsView { DataContext = viewModel };
    }

    public void Show()
    {
        ToolWindow?.Show();
    }

    public void Close()
    {
        ToolWindow?.Hide();
    }

    public bool IsOpen()
    {
        return ToolWindow?.IsOpen == true;
    }

    public override void OnLanguageChanged()
    {
        viewModel?.OnLanguageChanged();
        base.OnLanguageChanged();
    }

    public override void Cleanup()
    {
        viewModel?.Cleanup();
        base.Cleanup();
    }

    private static IToolWindowViewModel ToolWindow =>
        DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService?.ToolWindowShapeLineDetailViewModel;
}
