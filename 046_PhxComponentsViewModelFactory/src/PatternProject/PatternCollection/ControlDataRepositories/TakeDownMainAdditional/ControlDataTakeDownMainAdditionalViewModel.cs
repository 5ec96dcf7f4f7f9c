/*
 * Holds take-down main item view models for a control data repository. The constructor calls
 * SetBaseInformation, and CreateNewItem wraps a record in an item view model.
 * CreateNewEditableItems yields one editable choice per TakeDownMain enum member, each backed by a
 * record from dependency injection.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;

public class ControlDataTakeDownMainAdditionalViewModel : ControlDataRepository<IControlDataItemTakeDownMainAdditionalViewModel, IControlDataTakeDownMainRw>, IControlDataTakeDownMainAdditionalViewModel
{
    #region "Konstruktor"

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ControlDataTakeDownMainAdditionalViewModel()
    {
        SetBaseInformation();
    }

    #endregion

    /// <summary>
    /// Creates a new ControlDataItemTakeDownMainAdditionalViewModel.
    /// </summary>
    /// <param name="cdItem">The Control Data of the new ControlDataItemTakeDownMainAdditionalViewModel.</param>
    public override IControlDataItemTakeDownMainAdditionalViewModel CreateNewItem(IControlDataTakeDownMainRw cdItem)
    {
        return new ControlDataItemTakeDownMainAdditionalViewModel(cdItem);
    }
    /// <summary>
    /// Creates ne Editable items.
    /// </summary>
    public override IEnumerable<IControlDataItemTakeDownMainAdditionalViewModel> CreateNewEditableItems()
    {

        // Iterating Enum.GetValues means a new enum member adds a choice automatically. Because
        // this is an iterator, each enumeration of the result creates new records and items.
        foreach (IControlDataEnums.TakeDownMain takeDownMain in Enum.GetValues(typeof(IControlDataEnums.TakeDownMain)))
        {
            //create new instance
            IControlDataTakeDownMainRw newItem = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>();

            //set data values
            newItem.SetTakeDownMainInstruction(takeDownMain);

            // The instruction is set before wrapping because the item constructor reads it to
            // build its text and indicator.
            yield return CreateNewItem(newItem);
        }
    }
}
