/*
 * Presents one intarsia binding control data value as a menu text and a colored indicator. The
 * display text comes from the translation table and is rebuilt by SetLanguageDependentProperties,
 * while SetFixedProperties sets the indicator text and color; both run at construction. The
 * IsIntarsiaBinding property reads and writes the wrapped control data directly.
 */
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;

/// <summary>
/// Representation of a item of the <see cref="IControlDataIntarsiaBindingViewModel"/>
/// </summary>
public class ControlDataItemIntarsiaBindingViewModel
    : ControlDataRepositoryItem<IControlDataIntarsiaBindingRw>
    , IControlDataItemIntarsiaBindingViewModel
{
    #region [PublicConstructor]

    public ControlDataItemIntarsiaBindingViewModel(IControlDataIntarsiaBindingRw controlData) : base(controlData)
    {
        // Both property groups are filled at construction so the item can be shown immediately.
        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    #endregion

    #region [PrivateMethod: SetLanguageDependentProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetLanguageDependentProperties"/>
    protected sealed override void SetLanguageDependentProperties()
    {
        // The text is cleared first so that a null flag leaves an empty text instead of a stale
        // one.
        this.DisplayText = string.Empty;

        // Darstellung von IntarsiaBinding
        if (this.ControlData.IsIntarsiaBinding != null)
        {
            // True picks the "on" translation key and false picks the "off" key.
            var translationKey = (this.ControlData.IsIntarsiaBinding == true)
                    ? "SymbolView_MenuItem_CdIntarsiaBindingOn"
                    : "SymbolView_MenuItem_CdIntarsiaBindingOff";

            this.DisplayText = this.Translation[translationKey].ToString();
        }
    }

    #endregion

    #region [PrivateMethod: SetFixedProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetFixedProperties"/>
    protected sealed override void SetFixedProperties()
    {
        // A null flag gets an empty indicator text and a transparent color, and the early return
        // keeps the branch below from reading Value on null.
        if (this.ControlData.IsIntarsiaBinding == null)
        {
            this.IndicatorText = string.Empty;
            this.IndicatorColor = Colors.Transparent;

            return;
        }

        if (this.ControlData.IsIntarsiaBinding.Value)
        {
            // True shows "1" and false shows "0", each with its own fixed, fully opaque color.
            this.IndicatorText = "1";
            this.IndicatorColor = System.Windows.Media.Color.FromArgb(255, 152, 243, 151);
        }
        else
        {
            this.IndicatorText = "0";
            this.IndicatorColor = System.Windows.Media.Color.FromArgb(255, 244, 151, 151);
        }
    }

    #endregion

    #region [PublicProperty: IsIntarsiaBinding]

    /// <inheritdoc cref="IControlDataItemIntarsiaBindingViewModel.IsIntarsiaBinding"/>
    public bool? IsIntarsiaBinding
    {
        get => this.ControlData.IsIntarsiaBinding;
        set
        {
            // Null assignments are ignored and equal values are skipped, so the notification fires
            // only on a real change.
            if (value.HasValue)
            {
                if (this.ControlData.IsIntarsiaBinding != value)
                {
                    this.ControlData.SetIsIntarsiaBinding(value.Value);
                    // This setter raises only the change notification; it does not recompute the
                    // display text or the indicator.
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }

    #endregion
}
