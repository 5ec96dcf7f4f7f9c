/*
 * Hosts the overview panel as a tool window and tracks which document it displays. The document is
 * stored in sourceView and forwarded to the content only while the window is open. Opening pushes
 * the stored document, closing pushes null, and document changes are ignored until the content is
 * initialized, when the current document is read from the main window.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowOverviewViewModel(MainWindowViewModelBase mainWindowViewModel, Func<OverviewContainerViewModel> viewModel) : ToolWindowViewModelBase<OverviewContainerViewModel>(mainWindowViewModel, ToolWindowType.Overview, viewModel), IToolWindowOverviewViewModel, IDocumentChangedInterest
{
    /// <summary>
    /// Last document received, kept while the window is closed so the next open can show it.
    /// </summary>
    private IDocumentWindowViewModelBase? sourceView;

    protected override void ViewModelInitialized()
    {
        base.ViewModelInitialized();

        // In single-document mode the main window's fixed content is used instead of the active
        // document window.
        if (this.MainWindowViewModel.IsSingleDocumentApplication)
        {
            this.UpdateOverviewContent(this.MainWindowViewModel.GetSingleDocumentApplicationContent());
        }
        else
        {
            this.UpdateOverviewContent(this.MainWindowViewModel.CurrentActiveDocumentWindow);
        }
    }

    public void DocumentChanged(IDocumentWindowViewModelBase? newDocumentWindowBaseViewModel)
    {
        // Before initialization the change is dropped; ViewModelInitialized reads the current
        // document later instead.
        if (!this.IsViewModelInitialized)
        {
            return;
        }

        this.UpdateOverviewContent(newDocumentWindowBaseViewModel);
    }

    public void UpdateOverviewContent(IDocumentWindowViewModelBase? newDocumentWindowBaseViewModel)
    {
        this.sourceView = newDocumentWindowBaseViewModel;

        if (this.IsOpen)
        {
            this.ToolWindowContentViewModel.UpdateSourceView(this.sourceView);
        }
    }

    public override void OnOpened()
    {
        if (this.IsViewModelInitialized)
        {
            this.ToolWindowContentViewModel.UpdateSourceView(this.sourceView);
        }
        base.OnOpened();
    }

    public override void OnClosed()
    {
        if (this.IsViewModelInitialized)
        {
            // Null detaches the content from any document while the window is closed.
            this.ToolWindowContentViewModel.UpdateSourceView(null);
        }
        base.OnClosed();
    }

    public override void Cleanup()
    {
        this.ToolWindowContentViewModel.Cleanup();
        base.Cleanup();
    }
}
