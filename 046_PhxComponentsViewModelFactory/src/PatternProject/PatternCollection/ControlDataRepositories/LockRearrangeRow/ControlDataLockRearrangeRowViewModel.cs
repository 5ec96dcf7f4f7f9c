using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;

/// <summary>
/// This class will hold all lock rearrange row items.
/// </summary>
public class ControlDataLockRearrangeRowViewModel : ControlDataRepository<IControlDataItemLockRearrangeRowViewModel, IControlDataLockRearrangeRowRw>, IControlDataLockRearrangeRowViewModel
{

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    public ControlDataLockRearrangeRowViewModel()
    {
        // Repository for rearrange-row lock items. Each item wraps one control data holder through
        // CreateNewItem.
        SetBaseInformation();
    }

    /// <summary>
    /// Creates a new item for this repository.
    /// </summary>
    /// <param name="cdItem">Control data item as value holder.</param>
    /// <returns>Newly created item.</returns>
    public override IControlDataItemLockRearrangeRowViewModel CreateNewItem(IControlDataLockRearrangeRowRw cdItem) => new ControlDataItemLockRearrangeRowViewModel(cdItem);

    /// <summary>
    /// Creates new items for this repository that do not exist yet, but are accessible within the editor if necessary. This is required for system side editing entries.
    /// </summary>
    /// <returns>Enumeration that supplies potential additional items.</returns>
    public override IEnumerable<IControlDataItemLockRearrangeRowViewModel> CreateNewEditableItems()
    {
        // One entry is offered per enum member, so any member added later is offered too and must
        // be handled by the item's switches. Being yielded, fresh instances are made on each
        // enumeration.
        foreach (var instructionKind in Enum.GetValues(typeof(LockInstructionKind)))
        {
            IControlDataLockRearrangeRowRw controlDataLockRearrangeRow = DependencyInjectionFactory.GetInstance<IControlDataLockRearrangeRowRw>();
            controlDataLockRearrangeRow.SetInstruction((LockInstructionKind)instructionKind);
            yield return CreateNewItem(controlDataLockRearrangeRow);
        }
    }
}
