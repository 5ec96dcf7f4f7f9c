using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent;

/// <summary>
/// Content of the overview tool window: holds the document window the overview shows (none while
/// the window is closed or no document is active).
/// </summary>
public class OverviewContainerViewModel : ToolWindowContentViewModelBase
{
    private IDocumentWindowViewModelBase? sourceView;

    public IDocumentWindowViewModelBase? SourceView
    {
        get => this.sourceView;
        private set
        {
            if (this.sourceView != value)
            {
                this.sourceView = value;
                this.OnPropertyChanged(nameof(SourceView));
            }
        }
    }

    public void UpdateSourceView(IDocumentWindowViewModelBase? newSourceView)
    {
        this.SourceView = newSourceView;
    }

    public override void Cleanup()
    {
        this.SourceView = null;
        base.Cleanup();
    }
}
