/*
 * Presents one knitting-out control data value as a menu text and a colored indicator.
 * SetLanguageDependentProperties maps the flag to one of two translation keys, and
 * SetFixedProperties maps it to "1" or "0" with a fixed color; both run at construction. The
 * IsKnittingOut property passes reads and writes straight to the wrapped control data.
 */
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;

/// <summary>
/// Representation of a item of the <see cref="IControlDataKnittingOutViewModel"/>
/// </summary>
public class ControlDataItemKnittingOutViewModel
    : ControlDataRepositoryItem<IControlDataKnittingOutRw>
    , IControlDataItemKnittingOutViewModel
{
    #region [PublicConstructor]

    public ControlDataItemKnittingOutViewModel(IControlDataKnittingOutRw controlData) : base(controlData)
    {
        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    #endregion

    #region [PrivateMethod: SetLanguageDependentProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetLanguageDependentProperties"/>
    protected sealed override void SetLanguageDependentProperties()
    {
        // The text is reset first so that a null flag ends with an empty text.
        this.DisplayText = string.Empty;

        // Text of translation
        if (this.ControlData.IsKnittingOut != null)
        {
            // True selects the knitting-out text and false selects the suppress text.
            var translationKey = 
                (this.ControlData.IsKnittingOut == true)
                    ? "SymbolView_MenuItem_CdKnittingOutKnittingOut"
                    : "SymbolView_MenuItem_CdKnittingOutSuppress";

            this.DisplayText = this.Translation[translationKey].ToString();
        }
    }
    #endregion

    #region [PublicProperty: IsKnittingOut]

    /// <inheritdoc cref="IControlDataItemKnittingOutViewModel.IsKnittingOut"/>
    public bool? IsKnittingOut
    {
        get => this.ControlData.IsKnittingOut;
        set
        {
            // Null is ignored, and an equal value skips both the write and the change
            // notification.
            if (value.HasValue)
            {
                if (this.ControlData.IsKnittingOut != value)
                {
                    this.ControlData.SetIsKnittingOut(value.Value);
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }
    #endregion

    #region [PrivateMethod: SetFixedProperties]

    protected sealed override void SetFixedProperties()
    {
        // A null flag gets an empty indicator text and a transparent color, and the method returns
        // so the true/false branch never reads Value on null.
        if (this.ControlData.IsKnittingOut == null)
        {
            this.IndicatorText = string.Empty;
            this.IndicatorColor = Colors.Transparent;

            return;
        }

        if (this.ControlData.IsKnittingOut.Value)
        {
            // These are the same texts and ARGB values that the intarsia binding item uses for
            // true and false.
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
}
