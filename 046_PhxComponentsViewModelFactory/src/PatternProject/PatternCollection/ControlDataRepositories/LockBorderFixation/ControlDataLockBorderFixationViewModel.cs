using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;

/// <summary>
/// This class will hold all lock border fixation items.
/// </summary>
public class ControlDataLockBorderFixationViewModel : ControlDataRepository<IControlDataItemLockBorderFixationViewModel, IControlDataLockBorderFixationRw>, IControlDataLockBorderFixationViewModel
{

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    public ControlDataLockBorderFixationViewModel()
    {
        // Repository for border fixation lock items. Each item wraps one control data holder
        // through CreateNewItem.
        SetBaseInformation();
    }

    /// <summary>
    /// Creates a new item for this repository.
    /// </summary>
    /// <param name="cdItem">Control data item as value holder.</param>
    /// <returns>Newly created item.</returns>
    public override IControlDataItemLockBorderFixationViewModel CreateNewItem(IControlDataLockBorderFixationRw cdItem) => new ControlDataItemLockBorderFixationViewModel(cdItem);

    /// <summary>
    /// Creates new items for this repository that do not exist yet, but are accessible within the editor if necessary. This is required for system side editing entries.
    /// </summary>
    /// <returns>Enumeration that supplies potential additional items.</returns>
    public override IEnumerable<IControlDataItemLockBorderFixationViewModel> CreateNewEditableItems()
    {
        List<LockBorderFixationKind> lockKinds = Enum.GetValues(typeof(LockBorderFixationKind)).Cast<LockBorderFixationKind>().ToList();
        foreach (LockBorderFixationKind lockKind in lockKinds)
        {
            // DontLock is left out, so the editor offers only the kinds that actually lock. Each
            // entry gets its own fresh control data instance.
            if (lockKind != LockBorderFixationKind.NotLocked)
            {
                IControlDataLockBorderFixationRw controlDataLockBorderFixation = DependencyInjectionFactory.GetInstance<IControlDataLockBorderFixationRw>();
                controlDataLockBorderFixation.SetLock(lockKind);
                yield return CreateNewItem(controlDataLockBorderFixation);
            }
        }
    }
}
