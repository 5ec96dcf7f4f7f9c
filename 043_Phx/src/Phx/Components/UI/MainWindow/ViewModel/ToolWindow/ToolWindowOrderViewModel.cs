/*
 * Places the pattern management view model in the main window as the Order tool window, with all
 * behaviour taken from the generic base.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern;
using Phx.Components.UI.VmControls.Pattern.PatternManagement;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowOrderViewModel(MainWindowViewModelBase mainWindowViewModel, Func<PatternManagementViewModel> viewModel) : ToolWindowViewModelBase<PatternManagementViewModel>(mainWindowViewModel, ToolWindowType.Order, viewModel), IToolWindowOrderViewModel;
