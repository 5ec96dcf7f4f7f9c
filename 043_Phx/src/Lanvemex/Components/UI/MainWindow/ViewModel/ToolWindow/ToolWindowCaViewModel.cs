/*
 * Links the Ca tool window type to a ColorArrangementListViewModel content. The base class calls
 * the factory delegate the first time that content is read, and supplies all other behaviour.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList;
using System;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowCaViewModel : ToolWindowViewModelBase<ColorArrangementListViewModel>, IToolWindowCaViewModel
{
    public ToolWindowCaViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ColorArrangementListViewModel> viewModel) : base(mainWindowViewModel, ToolWindowType.Ca, viewModel)
    {
    }
}
