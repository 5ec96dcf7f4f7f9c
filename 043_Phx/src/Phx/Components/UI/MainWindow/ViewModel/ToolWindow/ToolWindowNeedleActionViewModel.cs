/*
 * Places the needle action symbol view model in the main window as the NeedleAction tool window,
 * with all behaviour taken from the generic base.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.NeedleActionSymbols;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowNeedleActionViewModel(MainWindowViewModelBase mainWindowViewModel, Func<NeedleActionSymbolsViewModel> viewModel) : ToolWindowViewModelBase<NeedleActionSymbolsViewModel>(mainWindowViewModel, ToolWindowType.NeedleAction, viewModel), IToolWindowNeedleActionViewModel;
