using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;

/// <summary>
/// Lists the take-down open/close choices a user can pick, one item per enum value.
/// </summary>
public class ControlDataTakeDownMainOpenViewModel : ControlDataRepository<IControlDataItemTakeDownMainOpenViewModel, IControlDataTakeDownMainOpenRw>, IControlDataTakeDownMainOpenViewModel
{
    #region "Konstruktor"

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ControlDataTakeDownMainOpenViewModel()
    {
        SetBaseInformation();
    }

    #endregion

    /// <summary>
    /// Creates a new ControlDataItemTakeDownMainOpenViewModel.
    /// </summary>
    /// <param name="cdItem">The Control Data of the new ControlDataItemTakeDownMainOpenViewModel.</param>
    public override IControlDataItemTakeDownMainOpenViewModel CreateNewItem(IControlDataTakeDownMainOpenRw cdItem)
    {
        return new ControlDataItemTakeDownMainOpenViewModel(cdItem);
    }
    /// <summary>
    /// Creates ne Editable items.
    /// </summary>
    public override IEnumerable<IControlDataItemTakeDownMainOpenViewModel> CreateNewEditableItems()
    {

        // One item per enum value, in declaration order, so a new enum member appears in the list
        // with no change here. Each item gets its own fresh data instance from the container.
        foreach (IControlDataEnums.TakeDownMainOpen takeDownMainOpen in Enum.GetValues(typeof(IControlDataEnums.TakeDownMainOpen)))
        {
            //create new instance
            IControlDataTakeDownMainOpenRw newItem = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainOpenRw>();

            //set data values
            newItem.SetTakeDownMainOpenInstruction(takeDownMainOpen);

            // Items are produced lazily; each enumeration builds new data and view model
            // instances.
            yield return CreateNewItem(newItem);
        }
    }
}
