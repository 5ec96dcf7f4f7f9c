/*
 * Places the measurement table view model in the main window as the Measurement tool window, with
 * all behaviour taken from the generic tool window base.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.Measurement;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowMeasurementViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableMeasurementControlViewModel> viewModel) : ToolWindowViewModelBase<TableMeasurementControlViewModel>(mainWindowViewModel, ToolWindowType.Measurement, viewModel), IToolWindowMeasurementViewModel;
