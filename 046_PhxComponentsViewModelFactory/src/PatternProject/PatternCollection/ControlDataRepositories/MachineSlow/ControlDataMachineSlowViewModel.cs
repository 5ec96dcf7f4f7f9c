using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;

/// <summary>
/// This class will hold all machine slow items.
/// </summary>
public class ControlDataMachineSlowViewModel : ControlDataRepository<IControlDataItemMachineSlowViewModel, IControlDataMachineSlowRw>, IControlDataMachineSlowViewModel
{

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    public ControlDataMachineSlowViewModel()
    {
        // Repository for slow running items. Each item wraps one control data holder through
        // CreateNewItem.
        SetBaseInformation();
    }

    /// <summary>
    /// Creates a new item for this repository.
    /// </summary>
    /// <param name="cdItem">Control data item as value holder.</param>
    /// <returns>Newly created item.</returns>
    public override IControlDataItemMachineSlowViewModel CreateNewItem(IControlDataMachineSlowRw cdItem) => new ControlDataItemMachineSlowViewModel(cdItem);

    /// <summary>
    /// Creates new items for this repository that do not exist yet, but are accessible within the editor if necessary. This is required for system side editing entries.
    /// </summary>
    /// <returns>Enumeration that supplies potential additional items.</returns>
    public override IEnumerable<IControlDataItemMachineSlowViewModel> CreateNewEditableItems()
    {
        IControlDataMachineSlowRw controlDataMachineSlow = DependencyInjectionFactory.GetInstance<IControlDataMachineSlowRw>();
        // The offered entry switches slow running on, since an entry that is off would have no
        // effect.
        controlDataMachineSlow.SetIsSlow(true);
        return new List<IControlDataItemMachineSlowViewModel> { CreateNewItem(controlDataMachineSlow) };
    }
}
