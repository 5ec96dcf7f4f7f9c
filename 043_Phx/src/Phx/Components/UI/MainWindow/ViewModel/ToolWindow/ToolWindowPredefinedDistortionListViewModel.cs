/*
 * Places the predefined distortion list in the main window as a tool window; it adds no behaviour
 * and implements no tool window interface of its own.
 */
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.PredefinedDistortionList;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowPredefinedDistortionListViewModel(MainWindowViewModelBase mainWindowViewModel, Func<PredefinedDistortionListViewModel> viewModel) : ToolWindowViewModelBase<PredefinedDistortionListViewModel>(mainWindowViewModel, ToolWindowType.PredefinedDistortionList, viewModel)
{
}
