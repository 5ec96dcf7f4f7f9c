using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window MachineConfiguration.
    /// </summary>
    public class ToolWindowMachineConfigurationViewModel : ToolWindowViewModelBase<MachineConfigurationViewModel>, IToolWindowMachineConfigurationViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowMachineConfigurationViewModel(MainWindowViewModelBase mainWindowViewModelBase, IPatternProjectDataViewModel patternProjectDataViewModel) 
            : base(mainWindowViewModelBase, ToolWindowType.MachineConfiguration, () => new MachineConfigurationViewModel(patternProjectDataViewModel))
        {
        }
    }
}
