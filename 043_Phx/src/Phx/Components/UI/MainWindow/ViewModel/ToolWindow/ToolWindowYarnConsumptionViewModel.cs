/*
 * Hosts the yarn consumption control view model as a YarnConsumption tool window and lets callers
 * start its consumption calculation through the control's own command.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Shape.YarnConsumption;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowYarnConsumptionViewModel : ToolWindowViewModelBase<YarnConsumptionControlViewModel>, IToolWindowYarnConsumptionViewModel
    {
        public ToolWindowYarnConsumptionViewModel(MainWindowViewModelBase mainWindowViewModel, Func<YarnConsumptionControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YarnConsumption, viewModel)
        {
        }

        public void StartYarnConsumptionCalculation()
        {
            // The command runs only when CanExecute allows it, so a call made while the
            // calculation cannot start does nothing instead of forcing the command.
            if (ToolWindowContentViewModel.StartYarnConsumptionCalculationCommand.CanExecute())
            {
                ToolWindowContentViewModel.StartYarnConsumptionCalculationCommand.Execute();
            }
        }
    }
}
