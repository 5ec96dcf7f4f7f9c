using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window Module Arrangement.
    /// </summary>
    public class ToolWindowMaViewModel : ToolWindowViewModelBase<ModuleArrangementListViewModel>, IToolWindowMaViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowMaViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ModuleArrangementListViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Ma, viewModel)
        {
        }
    }
}
