using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;


/// <summary>
/// This class will hold all presser foot W items.<br />
/// These items will be used to create the context rows with direction W. (one item for each direction, but at least one)
/// </summary>
public class ControlDataPresserFootWViewModel : ControlDataRepository<IControlDataItemPresserFootWViewModel, IControlDataPresserFootWRw>, IControlDataPresserFootWViewModel
{
    /// <summary>
    /// Constructor for this class.
    /// </summary>
    /// <param name="patternProjectDataViewModel">Instance of the pattern project data view model as container.</param>
    public ControlDataPresserFootWViewModel(PatternProjectDataViewModel patternProjectDataViewModel)
    {
        // ParentViewModel must be assigned before any item is created, because CreateNewItem reads
        // the machine data through it.
        this.ParentViewModel = patternProjectDataViewModel;
        SetBaseInformation();
    }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    /// <value>Parent view model.</value>
    public PatternProjectDataViewModel ParentViewModel { get; }

    /// <summary>
    /// Creates a new item for this repository.
    /// </summary>
    /// <param name="cdItem">Control data item as value holder.</param>
    /// <returns>Newly created item.</returns>
    public override IControlDataItemPresserFootWViewModel CreateNewItem(IControlDataPresserFootWRw cdItem) => 
        new ControlDataItemPresserFootWViewModel(cdItem) { IsSystemSideKindVisible = this.ParentViewModel.PatternCollectionViewModel?.MachineDataViewModel?.IsSystemSideKindVisiblePresserFootW != false };//Handling of IsSystemSideKindVisible is depending on external handling, so default value for this property is true.

    /// <summary>
    /// Creates new items for this repository that do not exist yet, but are accessible within the editor if necessary. This is required for system side editing entries.
    /// </summary>
    /// <returns>Enumeration that supplies potential additional items.</returns>
    public override IEnumerable<IControlDataItemPresserFootWViewModel> CreateNewEditableItems()
    {
        // The single offered W entry starts from a fresh control data instance with no value set.
        // Being yielded, a new instance is made on every enumeration. IsSystemSideKindVisible is
        // only false when the machine data explicitly reports false; a missing collection or
        // machine data leaves the kind visible.
        yield return CreateNewItem(DependencyInjectionFactory.GetInstance<IControlDataPresserFootWRw>());
    }
}
