using Lanvemex.Components.UI.ApplicationService.Services;
using Lanvemex.Components.UI.MainWindow.ViewModel.MainWindow;
using Lanvemex.Components.UI.VmControls.Pattern.MachineConfiguration;
using Lanvemex.Components.ViewModelFactory.PatternProject;

namespace Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindow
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
