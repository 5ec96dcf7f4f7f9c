using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;

/// <summary>
/// This class will hold all machine stop items.
/// </summary>
public class ControlDataMachineStopViewModel : ControlDataRepository<IControlDataItemMachineStopViewModel, IControlDataMachineStopRw>, IControlDataMachineStopViewModel
{

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    public ControlDataMachineStopViewModel()
    {
        // Repository for machine stop items. Each item wraps one control data holder through
        // CreateNewItem.
        SetBaseInformation();
    }

    /// <summary>
    /// Creates a new item for this repository.
    /// </summary>
    /// <param name="cdItem">Control data item as value holder.</param>
    /// <returns>Newly created item.</returns>
    public override IControlDataItemMachineStopViewModel CreateNewItem(IControlDataMachineStopRw cdItem) => new ControlDataItemMachineStopViewModel(cdItem);

    /// <summary>
    /// Creates new items for this repository that do not exist yet, but are accessible within the editor if necessary. This is required for system side editing entries.
    /// </summary>
    /// <returns>Enumeration that supplies potential additional items.</returns>
    public override IEnumerable<IControlDataItemMachineStopViewModel> CreateNewEditableItems()
    {
        IControlDataMachineStopRw controlDataMachineStop = DependencyInjectionFactory.GetInstance<IControlDataMachineStopRw>();
        // The offered entry starts at 0 deci-seconds (0 s), so the editor shows a number instead
        // of an empty value. The list is built eagerly, once per call.
        controlDataMachineStop.SetMcStopDeziSec(0);
        return new List<IControlDataItemMachineStopViewModel> { CreateNewItem(controlDataMachineStop) };
    }
}
