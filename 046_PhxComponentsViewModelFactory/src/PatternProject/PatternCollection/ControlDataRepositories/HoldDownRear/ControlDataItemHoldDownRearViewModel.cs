/*
 * Wraps one hold-down-rear control data value for display and turns its signed value into a
 * display text, an indicator text and an indicator color. The constructor and the language refresh
 * both rebuild all three through SetDisplayTextWithValue. The Value setter writes into the wrapped
 * control data, rebuilds them and then raises a change notification.
 */
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;

/// <summary>
/// Representation of a item of the <see cref="IControlDataHoldDownRearViewModel"/>
/// </summary>
public class ControlDataItemHoldDownRearViewModel
    : ControlDataRepositoryItem<IControlDataHoldDownRearRw>
    , IControlDataItemHoldDownRearViewModel
{
    #region [PublicConstructor]

    public ControlDataItemHoldDownRearViewModel(IControlDataHoldDownRearRw controlData) : base(controlData)
    {
        // Fills the display properties at construction so a fresh item shows its value at once.
        this.SetDisplayTextWithValue();
    }

    #endregion

    #region [PrivateMethod: SetLanguageDependentProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetLanguageDependentProperties"/>
    protected sealed override void SetLanguageDependentProperties() => SetDisplayTextWithValue();

    #endregion

    #region [PrivateMethod: SetFixedProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetFixedProperties"/>
    protected sealed override void SetFixedProperties() { }

    #endregion

    #region [PublicProperty: Value]
    /// <inheritdoc cref="IControlDataItemHoldDownRearViewModel.Value"/>
    public sbyte? Value
    {
        get => this.ControlData.Value;
        set
        {
            // A null assignment is ignored, so the stored value can be changed but never cleared
            // through this property.
            if (value.HasValue)
            {
                // Skipping an equal value avoids a needless write and a spurious change
                // notification.
                if (this.ControlData.Value != value)
                {
                    this.ControlData.SetValue(value.Value);
                    // The texts and color are rebuilt before notifying, so listeners read the new
                    // display state.
                    this.SetDisplayTextWithValue();
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }

    /// <summary>
    /// Each of the three properties is first reset to an empty or transparent default and is only
    /// overwritten when a value exists, so a null value yields empty texts and a transparent
    /// indicator.
    /// </summary>
    private void SetDisplayTextWithValue()
    {
        // Display text with value
        this.DisplayTextWithValue = string.Empty;

        if (this.Value.HasValue)
        {
            this.DisplayTextWithValue = $"PS^ {this.Value}";
        }

        // Text of indicator
        this.IndicatorText = string.Empty;

        if (this.Value.HasValue)
        {
            // Invariant culture keeps the number format independent of the UI language; for
            // example, a value of -3 gives "-3".
            this.IndicatorText = this.Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Color of indicator
        this.IndicatorColor = System.Windows.Media.Colors.Transparent;

        if (this.Value.HasValue)
        {
            // The color comes from the hold-down color table, keyed by the value itself.
            this.IndicatorColor = DefaultColors.HoldDown[this.Value.Value];
        }
    }
    #endregion
}
