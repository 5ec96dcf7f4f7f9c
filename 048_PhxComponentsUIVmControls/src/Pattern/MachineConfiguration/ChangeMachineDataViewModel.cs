/*
 * Groups the view models for changing a pattern project's machine: a MachineSelectionViewModel and
 * a MachineChangingDataViewModel, both built from the same machine data, plus the project view
 * model that the selection uses. Cleanup forwards to both children, the changing-data one first
 * and then the selection one.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration
{
    public class ChangeMachineDataViewModel : BindingBase, ICleanup
    {
        public ChangeMachineDataViewModel( IPatternProjectDataViewModel patternProjectDataViewModel, IMachineData machineData, bool useExistingMachineData )
        {
            MachineSelectionViewModel = new MachineSelectionViewModel( patternProjectDataViewModel, machineData, useExistingMachineData );
            // Receives only the machine data, not the project view model or the
            // useExistingMachineData flag.
            MachineChangingDataViewModel = new MachineChangingDataViewModel( machineData );
            PatternProjectDataViewModel = patternProjectDataViewModel;
        }

        public MachineSelectionViewModel MachineSelectionViewModel { get; }

        public MachineChangingDataViewModel MachineChangingDataViewModel { get; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public void Cleanup()
        {
            MachineChangingDataViewModel.Cleanup();
            MachineSelectionViewModel.Cleanup();
        }
    }
}
