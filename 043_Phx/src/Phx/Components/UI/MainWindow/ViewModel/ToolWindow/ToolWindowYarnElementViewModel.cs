/*
 * Registers the yarn element list view model as the content of a YarnElement tool window. The main
 * window view model and a factory for the list go to the shared base, and this class adds no
 * behavior of its own.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.YarnElementList;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYarnElementViewModel : ToolWindowViewModelBase<YarnElementListViewModel>, IToolWindowYarnElementViewModel
    {
        public ToolWindowYarnElementViewModel(MainWindowViewModelBase mainWindowViewModel, Func<YarnElementListViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YarnElement, viewModel)
        {
        }
    }
}
