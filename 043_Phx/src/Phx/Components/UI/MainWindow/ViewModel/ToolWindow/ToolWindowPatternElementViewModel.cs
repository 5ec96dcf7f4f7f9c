/*
 * Places the pattern element list view model in the main window as the PatternElement tool window,
 * with all behaviour taken from the generic base.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowPatternElementViewModel(MainWindowViewModelBase mainWindowViewModel, Func<PatternElementListViewModel> viewModel) : ToolWindowViewModelBase<PatternElementListViewModel>(mainWindowViewModel, ToolWindowType.PatternElement, viewModel), IToolWindowPatternElementViewModel;
