using System;
using Lanvemex.Components.UI.ApplicationService.Services;
using Lanvemex.Components.UI.MainWindow.ViewModel.MainWindow;
using Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList;

namespace Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindow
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
