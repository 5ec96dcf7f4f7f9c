using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration
{
    /// <summary>
    /// Content of the machine configuration tool window of a pattern project.
    /// </summary>
    public class MachineConfigurationViewModel : ToolWindowContentViewModelBase
    {
        public MachineConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;
        }

        /// <summary>The pattern project whose machine the window configures.</summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    }
}
