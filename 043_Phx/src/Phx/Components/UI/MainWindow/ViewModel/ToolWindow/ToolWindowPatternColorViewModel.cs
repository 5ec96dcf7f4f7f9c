/*
 * Places the pattern colour selection view model in the main window as the PatternColor tool
 * window, with all behaviour taken from the generic base.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowPatternColorViewModel(MainWindowViewModelBase mainWindowViewModel, Func<PatternColorControlViewModel> viewModel) : ToolWindowViewModelBase<PatternColorControlViewModel>(mainWindowViewModel, ToolWindowType.PatternColor, viewModel), IToolWindowPatternColorViewModel;
