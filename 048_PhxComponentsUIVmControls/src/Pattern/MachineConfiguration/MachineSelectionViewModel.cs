using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration;

/// <summary>
/// The machines a template can be made for: one grid row per machine of the machine list of the
/// given machine data. Takes the same arguments as the machine selection dialog's Init.
/// </summary>
public class MachineSelectionViewModel : BindingBase, ICleanup
{
    public MachineSelectionViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, IMachineData machineData, bool useExistingMachineData)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;
        MachineData = machineData;
        UseExistingMachineData = useExistingMachineData;
        // The list is read once: every read of PossibleDalranixMachines reads the machine
        // database again.
        PossibleMachines = machineData.PossibleDalranixMachines.Select(item => new DataGridMachineViewModel(item)).ToList();
    }

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    public IMachineData MachineData { get; }

    public bool UseExistingMachineData { get; }

    /// <summary>
    /// One row per machine, in the order of the machine list.
    /// </summary>
    public List<DataGridMachineViewModel> PossibleMachines { get; }

    /// <summary>
    /// Drops the rows; the owner calls this when it is done with the selection.
    /// </summary>
    public void Cleanup()
    {
        PossibleMachines.Clear();
    }
}
