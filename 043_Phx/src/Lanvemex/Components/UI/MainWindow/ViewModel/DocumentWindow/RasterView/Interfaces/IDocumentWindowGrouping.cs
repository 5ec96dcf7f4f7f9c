/*
 * Describes a groupable document window: a settable group name and open state, and a read-only
 * main window view model.
 */
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.Interfaces
{
    public interface IDocumentWindowGrouping
    {
        string WindowGroupName { get; set; }
        bool IsOpen { get; set; }
        MainWindowViewModelBase MainWindowViewModel { get; }
    }
}
