using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;

/// <summary>
/// Wraps one take-down open/close setting so it can be listed and picked: a translated label, a
/// short indicator code with colour, and, for the open-and-close choice, a label that also shows
/// the closing delay.
/// </summary>
public class ControlDataItemTakeDownMainOpenViewModel : ControlDataRepositoryItem<IControlDataTakeDownMainOpenRw>, IControlDataItemTakeDownMainOpenViewModel
{
    #region "Constructor"

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="controlData">the Control Data instance</param>
    public ControlDataItemTakeDownMainOpenViewModel(IControlDataTakeDownMainOpenRw controlData)
        : base(controlData)
    {
        // Label and indicator are set once here from the instruction the item is built with; the
        // instruction setter does not recompute them.
        SetLanguageDependentProperties();
        SetFixedProperties();

        // Must run after the instruction is known, since it only fills the value label for the
        // open-and-close choice.
        SetDisplayTextWithValue();
    }

    #endregion

    #region "properties"

    /// <summary>
    /// Gets and sets the TakeDownMainOpenInstruction of the Control Data.
    /// </summary>
    public IControlDataEnums.TakeDownMainOpen ? TakeDownMainOpenInstruction
    {
        get => ControlData.TakeDownMainOpenInstruction;
        set
        {
            // A null value is ignored, so the stored instruction can be changed but never cleared
            // through this property. Setting the same value raises no change notification.
            if (value != null && ControlData.TakeDownMainOpenInstruction != value)
            {
                ControlData.SetTakeDownMainOpenInstruction((IControlDataEnums.TakeDownMainOpen)value);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets and sets the ClosingDelayTime of the Control Data.</summary>
    public byte ? ClosingDelayTime
    {
        get => ControlData.ClosingDelayTime;
        set
        {
            if (value != null && ControlData.ClosingDelayTime != value)
            {
                // The value label is rebuilt here because it shows the delay, e.g. delay 5 gives
                // the translated open-and-close text followed by " 5".
                ControlData.SetClosingDelayTime((byte)value);

                SetDisplayTextWithValue();
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets the minimum possible value for the element.</summary>
    public byte ValueRangeMinimum => ValueRanges.Cd_TakeDownMainOpen_MinValue;

    /// <summary>Gets the maximum possible value for the element.</summary>
    public byte ValueRangeMaximum => ValueRanges.Cd_TakeDownMainOpen_MaxValue;

    /// <summary>
    /// Gets all possible value for the element in a list
    /// </summary>
    public IEnumerable<byte> PossibleValues => Enumerable.Range(ValueRanges.Cd_TakeDownMainOpen_MinValue, ValueRanges.Cd_TakeDownMainOpen_MaxValue - ValueRanges.Cd_TakeDownMainOpen_MinValue + 1).Select(value => (byte)value);

    #endregion

    #region "methods"

    /// <summary>
    /// Sets the language-dependent properties. <br></br>
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        //default
        string usedString = string.Empty;

        // With no instruction the key stays empty, so the label comes from the translation lookup
        // of an empty key.
        if (TakeDownMainOpenInstruction != null)
        {
            switch (TakeDownMainOpenInstruction)
            {
                case IControlDataEnums.TakeDownMainOpen.Close:
                    usedString = "SymbolView_MenuItem_CdTakeDownMaiTakeDownMainClosen";
                    break;
                case IControlDataEnums.TakeDownMainOpen.Open:
                    usedString = "SymbolView_MenuItem_CdTakeDownMainTakeDownMainOpen";
                    break;
                case IControlDataEnums.TakeDownMainOpen.OpenCloseDelayed:
                    usedString = "SymbolView_MenuItem_CdTakeDownMainTakeDownMainOpenAndCloseSec";
                    break;
            }
        }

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
        if (TakeDownMainOpenInstruction != null)
        {
            switch (TakeDownMainOpenInstruction)
            {
                case IControlDataEnums.TakeDownMainOpen.Close:
                    IndicatorText = "=C=";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdTakeDownMainClose;
                    break;
                case IControlDataEnums.TakeDownMainOpen.Open:
                    IndicatorText = "=W=";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdTakeDownMainOpen;
                    break;
                // Any instruction other than close or open, and a missing one below, shows the
                // open-and-close indicator.
                default:
                    IndicatorText = "=WC=";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdTakeDownMainOpenAndClose;
                    break;
            }
        }
        else
        {
            IndicatorText = "=WC=";
            IndicatorColor = ApplicationSettings.DefaultColors.ColorCdTakeDownMainOpenAndClose;
        }
    }

    /// <summary>
    /// Method for koordinated setting of the calculated Display Text with Value.<br></br>
    /// if the Value relevant datafield changes the Display Text it should be recalculated.<br></br>
    /// </summary>
    private void SetDisplayTextWithValue()
    {
        // For close and open the value label is left as the base class sets it.
        if (TakeDownMainOpenInstruction == IControlDataEnums.TakeDownMainOpen.OpenCloseDelayed)
        {
            DisplayTextWithValue = $"{Translation["SymbolView_MenuItem_CdTakeDownMainTakeDownMainOpenAndCloseSec"]} {ClosingDelayTime}";
        }
    }

    #endregion
}
