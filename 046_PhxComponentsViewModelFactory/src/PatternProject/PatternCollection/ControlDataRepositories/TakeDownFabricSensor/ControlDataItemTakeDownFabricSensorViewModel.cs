/*
 * Wraps one take-down fabric sensor control data record as a repository item view model. The
 * constructor derives the translated display text and the indicator text and colour from the
 * record's instruction. The instruction property reads through to the record and writes back via
 * the record's setter, raising a change notification only for a real change.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;

public class ControlDataItemTakeDownFabricSensorViewModel : ControlDataRepositoryItem<IControlDataTakeDownFabricSensorRw>, IControlDataItemTakeDownFabricSensorViewModel
{
    #region "Constructor"

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="controlData">the control data</param>
    public ControlDataItemTakeDownFabricSensorViewModel(IControlDataTakeDownFabricSensorRw controlData)
        : base(controlData)
    {
        // Display text is derived first and then the indicator. Both read the instruction through
        // ControlData, so they can only run once the base constructor has received controlData.
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    #endregion

    #region "properties"

    /// <summary>
    /// Gets and sets the TakeDownFabricSensorInstruction of the Control Data.
    /// </summary>
    public IControlDataEnums.TakeDownFabricSensor ? TakeDownFabricSensorInstruction
    {
        get => ControlData.TakeDownFabricSensorInstruction;
        set
        {
            // A null value is ignored, so the instruction cannot be cleared through this property.
            // An equal value skips both the write and the notification, so bound views get no
            // redundant change events.
            if (value != null && value != ControlData.TakeDownFabricSensorInstruction)
            {
                // The cast cannot fail because null was excluded by the condition above.
                ControlData.SetTakeDownFabricSensorInstruction((IControlDataEnums.TakeDownFabricSensor)value);
                
                OnAutoPropertyChanged ();
            }
        }
    }


    #endregion

    #region "methods"

    /// <summary>
    /// Sets the language-dependent properties. <br></br>
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        //default
        string usedString = string.Empty;

        // With a null instruction, or a value other than Off or On, usedString keeps its empty
        // default and the translation lookup uses that key.
        if (TakeDownFabricSensorInstruction != null)
        {
            switch (TakeDownFabricSensorInstruction)
            {
                case IControlDataEnums.TakeDownFabricSensor.Off:
                    usedString = "SymbolView_MenuItem_CdFabricSensorOff";
                    break;
                case IControlDataEnums.TakeDownFabricSensor.On:
                    usedString = "SymbolView_MenuItem_CdFabricSensorOn";
                    break;
            }
        }

        // The lookup result is turned into text with ToString, so DisplayText follows whatever the
        // Translation indexer returns for the chosen key.
        DisplayText = Translation[usedString].ToString();
    }

    /// <summary>
    /// Sets all properties which do not depend on actual data msut not be language dependent.<br></br>
    /// Properties that shoulde be set are:<br></br>
    /// - IndicatorText<br></br>
    /// - IndicatorColor<br></br>
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        // Null and unmatched instructions both fall back to "-" on white, so every state yields an
        // indicator. For example, On gives "WS1" with ColorCdDefaultOn.
        if (TakeDownFabricSensorInstruction != null)
        {
            switch (TakeDownFabricSensorInstruction)
            {
                case IControlDataEnums.TakeDownFabricSensor.Off:
                    IndicatorText = "WS0";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdDefaultOff;
                    break;
                case IControlDataEnums.TakeDownFabricSensor.On:
                    IndicatorText = "WS1";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdDefaultOn;
                    break;
                default:
                    IndicatorText = "-";
                    IndicatorColor = System.Windows.Media.Colors.White;
                    break;
            }
        }
        else
        {
            IndicatorText = "-";
            IndicatorColor = System.Windows.Media.Colors.White;
        }
    }
    #endregion
}
