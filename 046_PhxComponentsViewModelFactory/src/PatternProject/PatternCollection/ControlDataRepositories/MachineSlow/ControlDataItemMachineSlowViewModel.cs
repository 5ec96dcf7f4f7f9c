using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;

/// <summary>
/// Interface for class "ControlDataItemMachineSlowViewModel".
/// </summary>
public partial interface IControlDataItemMachineSlowViewModel : IControlDataRepositoryItem<IControlDataMachineSlowRw>
{

}

/// <summary>
/// Represents the view model for a control data item related to the machine's slow operation. 
/// This class inherits from <see cref="ControlDataRepositoryItem{IControlDataMachineSlowRw}"/> and implements the 
/// <see cref="IControlDataItemMachineSlowViewModel"/> interface, providing the necessary properties and methods.
/// </summary>
public class ControlDataItemMachineSlowViewModel : ControlDataRepositoryItem<IControlDataMachineSlowRw>, 
    IControlDataItemMachineSlowViewModel
{
    #region Constructors

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    /// <param name="controlData">Control data instance as value holder.</param>
    public ControlDataItemMachineSlowViewModel(IControlDataMachineSlowRw controlData) : base(controlData)
    {
        // Slow running has no value text; only the label and the indicator are set, once, at
        // construction.
        SetLanguageDependentProperties();

        SetFixedProperties();
    }
    
    #endregion Constructors
    #region Public Members
    
    /// <summary>
    /// Null input is ignored, and assigning the value already stored sends no change notification.
    /// </summary>
    public bool? IsSlow
    {
        get => ControlData.IsSlow;

        set
        {
            if (value.HasValue && ControlData.IsSlow != value)
            {
                ControlData.SetIsSlow(value.Value);
                OnAutoPropertyChanged();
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
        DisplayText = Translation[LanguageStrings.SymbolView_MenuItem_CdMachineSlow].ToString();
    }

    /// <summary>
    /// Sets the fixed properties of this instance.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        // The indicator does not depend on IsSlow, so true and false show the same label and
        // colour.
        IndicatorText = "ML";

        IndicatorColor = ApplicationSettings.DefaultColors.ColorMachineSlow;
    }
    

    #endregion Private Members
}
