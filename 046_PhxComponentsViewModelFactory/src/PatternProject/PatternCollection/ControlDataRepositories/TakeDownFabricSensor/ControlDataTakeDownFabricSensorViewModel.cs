/*
 * Holds take-down fabric sensor item view models for a control data repository. The constructor
 * calls SetBaseInformation, and CreateNewItem wraps a single record in an item view model.
 * CreateNewEditableItems builds the two selectable choices, On and Off, from records obtained
 * through dependency injection, sets their instructions and then wraps each through CreateNewItem.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;

public class ControlDataTakeDownFabricSensorViewModel : ControlDataRepository<IControlDataItemTakeDownFabricSensorViewModel, IControlDataTakeDownFabricSensorRw>, IControlDataTakeDownFabricSensorViewModel
{
    #region "Konstruktor"

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ControlDataTakeDownFabricSensorViewModel()
    {
        SetBaseInformation();
    }

    #endregion

    /// <summary>
    /// Creates a new ControlDataItemTakeDownFabricSensorViewModel.
    /// </summary>
    /// <param name="cdItem">The Control Data of the new ControlDataItemTakeDownFabricSensorViewModel.</param>
    public override IControlDataItemTakeDownFabricSensorViewModel CreateNewItem(IControlDataTakeDownFabricSensorRw cdItem)
    {
        return new ControlDataItemTakeDownFabricSensorViewModel(cdItem);
    }
    /// <summary>
    /// Creates ne Editable items.
    /// </summary>
    public override IEnumerable<IControlDataItemTakeDownFabricSensorViewModel> CreateNewEditableItems()
    {
        // Each choice requests its own record from the container. As long as the container returns
        // a new instance per call, setting one instruction leaves the other unchanged.
        IControlDataTakeDownFabricSensorRw itemSensorOn = DependencyInjectionFactory.GetInstance<IControlDataTakeDownFabricSensorRw>();
        IControlDataTakeDownFabricSensorRw itemSensorOff = DependencyInjectionFactory.GetInstance<IControlDataTakeDownFabricSensorRw>();

        //set data values
        itemSensorOn.SetTakeDownFabricSensorInstruction(IControlDataEnums.TakeDownFabricSensor.On);
        // Instructions are set before CreateNewItem because the item constructor derives its text
        // and indicator from them.
        itemSensorOff.SetTakeDownFabricSensorInstruction(IControlDataEnums.TakeDownFabricSensor.Off);

        // The list holds the On choice first and the Off choice second.
        return new List<IControlDataItemTakeDownFabricSensorViewModel>{CreateNewItem(itemSensorOn),
                                                                       CreateNewItem(itemSensorOff)};
    }
}
