using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;

/// <summary>
/// Interface for class "ControlDataItemMachineStopViewModel".
/// </summary>
public partial interface IControlDataItemMachineStopViewModel : IControlDataRepositoryItem<IControlDataMachineStopRw>
{
}

/// <summary>
/// Represents the view model for a control data item related to machine stop. 
/// This class inherits from <see cref="ControlDataRepositoryItem{IControlDataMachineStopRw}"/> and implements the 
/// <see cref="IControlDataItemMachineStopViewModel"/> interface, providing the necessary properties and methods.
/// </summary>
public class ControlDataItemMachineStopViewModel : ControlDataRepositoryItem<IControlDataMachineStopRw>, 
    IControlDataItemMachineStopViewModel
{

    #region Constructors

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    /// <param name="controlData">Control data instance as value holder.</param>
    public ControlDataItemMachineStopViewModel(IControlDataMachineStopRw controlData) : base(controlData)
    {
        // Each setup step reads the current control data, so the display text, indicator and value
        // text all reflect the value passed in.
        SetLanguageDependentProperties();

        SetFixedProperties();

        SetDisplayTextWithValue();
    }

    #endregion Constructors

    #region Public Members

    /// <summary>
    /// Gets or sets the machine stop duration in seconds.
    /// </summary>
    public double? McStopDeziSec
    {
        get
        {
            // An unset stop stays null rather than becoming 0, so the editor can show it as empty.
            if (!this.ControlData.McStopDeziSec.HasValue)
            {
                return null;
            }

            // Convert the control data value to seconds and round to one decimal place.
            return Math.Round(this.ControlData.McStopDeziSec.Value / 10.0, 1);
        }
        set
        {
            // A null input is ignored, so the stored stop can never be cleared through this
            // property.
            if (!value.HasValue)
            {
                return;
            }

            // The comparison uses the rounded seconds. For example, with 25 deci-seconds stored,
            // the getter reads 2.5 and setting 2.5 again sends no notification.
            if (McStopDeziSec.Equals(value))
            {
                return;
            }

            // Convert the input value back to deci-seconds and round to the nearest integer.
            ControlData.SetMcStopDeziSec((byte)Math.Round(value.Value * 10));

            // The value is stored in tenths: an input of 2.46 becomes 24.6, rounds to 25, and
            // reads back as 2.5. The text is refreshed before the change notification so bound
            // views see it together.
            SetDisplayTextWithValue();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets the property "Cd_MachineStop_MinValue" of range <see cref="ValueRanges"/>.
    /// </summary>
    public double ValueRangeMinimum => ValueRanges.Cd_MachineStop_MinValue;

    /// <summary>
    /// Gets the property "Cd_MachineStop_MaxValue" of range <see cref="ValueRanges"/>.
    /// </summary>
    public double ValueRangeMaximum => ValueRanges.Cd_MachineStop_MaxValue;

    /// <summary>
    /// Gets enumeration of possible values (within range limits).
    /// </summary>
    public IEnumerable<double> PossibleValues
    {
        get
        {
            // The values go from the minimum to the maximum in 0.1 s steps. Each one is rounded to
            // one decimal because repeated adding of 0.1 drifts in binary floating point; for
            // example 0.1 + 0.2 gives 0.30000000000000004.
            double minValue = ValueRanges.Cd_MachineStop_MinValue;
            double maxValue = ValueRanges.Cd_MachineStop_MaxValue;
            double step = 0.1;

            for (double value = minValue; value <= maxValue; value += step)
            {
                yield return Math.Round(value, 1);
            }
        }
    }

    #endregion Public Members

    #region Private Members
    

    /// <summary>
    /// Sets the language dependent properties of this instance.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        DisplayText = Translation[LanguageStrings.SymbolView_MenuItem_CdMachineStopInSec].ToString();
    }

    /// <summary>
    /// Sets the fixed properties of this instance.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        IndicatorText = "MS";

        IndicatorColor = ApplicationSettings.DefaultColors.ColorMachineStop;

        // IndicatorValue holds the seconds as text and is empty when unset. It is set only here;
        // the setter refreshes DisplayTextWithValue alone.
        this.IndicatorValue = this.McStopDeziSec.ToString();
    }
    
    /// <summary>
    /// Sets the display text with the value, combining the label and the McStopDeziSec.
    /// </summary>
    private void SetDisplayTextWithValue()
    {
        // The translated label is followed by the seconds. An unset stop leaves only the label and
        // a trailing space.
        DisplayTextWithValue = $"{Translation[LanguageStrings.SymbolView_MenuItem_CdMachineStopInSec]} {this.McStopDeziSec}";
    }
    
    #endregion Private Members
}
