/*
 * Presents one knitting system instruction as a translated menu text and a short colored
 * indicator. SetLanguageDependentProperties chooses a translation key and, for systems S1 to S6,
 * appends the system number. SetFixedProperties reads the indicator color from the knitting system
 * color table and picks a short code. Both run at construction, and the KnittingSystemInstruction
 * property passes reads and writes to the wrapped control data.
 */
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;

/// <summary>
/// Representation of a item of the <see cref="IControlDataKnittingSystemViewModel"/>
/// </summary>
public class ControlDataItemKnittingSystemViewModel
    : ControlDataRepositoryItem<IControlDataKnittingSystemRw>
    , IControlDataItemKnittingSystemViewModel
{

    #region [PublicConstructor]

    /// <summary>
    /// Builds the menu text and the indicator once at construction so the item shows its
    /// instruction immediately.
    /// </summary>
    public ControlDataItemKnittingSystemViewModel(IControlDataKnittingSystemRw controlData) : base(controlData)
    {
        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    #endregion

    #region [PrivateMethod: SetLanguageDependentProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetLanguageDependentProperties"/>
    protected sealed override void SetLanguageDependentProperties()
    {
        // Text of translation
        var translationKey = string.Empty;
        // Holds the suffix that is appended after translation; it stays empty for S0 and for both
        // YCA entries.
        var plus = string.Empty;

        // S1 to S6 share one translation key and differ only in the suffix; for example, S3 gives
        // the translated text followed by " 3".
        switch (this.ControlData.KnittingSystemInstruction)
        {
            // A null instruction leaves the key empty, so the lookup below runs with string.Empty
            // and its result becomes the display text.
            case null: 
                break;

            case IControlDataEnums.KnittingSystem.S1:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemKnittingSystem";
                plus = " 1";
                break;

            case IControlDataEnums.KnittingSystem.S2:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemKnittingSystem";
                plus = " 2";
                break;

            case IControlDataEnums.KnittingSystem.S3:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemKnittingSystem";
                plus = " 3";
                break;

            case IControlDataEnums.KnittingSystem.S4:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemKnittingSystem";
                plus = " 4";
                break;

            case IControlDataEnums.KnittingSystem.S5:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemKnittingSystem";
                plus = " 5";
                break;

            case IControlDataEnums.KnittingSystem.S6:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemKnittingSystem";
                plus = " 6";
                break;

            // S0 and the two YCA variants each have a key of their own and get no numeric suffix.
            case IControlDataEnums.KnittingSystem.S0:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemEmptyStroke";
                break;

            case IControlDataEnums.KnittingSystem.YCAWithoutOverrunPath:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemYCAWithoutOverrunPath";
                break;

            case IControlDataEnums.KnittingSystem.YCAWithOverrunPath:
                translationKey = "SymbolView_MenuItem_CdKnittingSystemYCAWithOverrunPath";
                break;
        }

        // The suffix is added after translation, so it never becomes part of the key.
        this.DisplayText = this.Translation[translationKey].ToString();

        if (!string.IsNullOrEmpty(plus))
        {
            this.DisplayText += plus;
        }
    }

    #endregion

    #region [PublicProperty: KnittingSystemInstruction]

    /// <inheritdoc cref="IControlDataItemKnittingSystemViewModel.KnittingSystemInstruction"/>
    public IControlDataEnums.KnittingSystem? KnittingSystemInstruction
    {
        get => this.ControlData.KnittingSystemInstruction;
        set
        {
            // Null is ignored, and an equal value skips both the write and the change
            // notification.
            if (value.HasValue)
            {
                if (this.ControlData.KnittingSystemInstruction != value)
                {
                    this.ControlData.SetKnittingSystemInstruction(value.Value);
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }

    #endregion

    #region [PrivateMethod: SetFixedProperties]

    protected sealed override void SetFixedProperties()
    {
        // Text of indicator
        this.IndicatorText = string.Empty;

        // Color of indicator
        this.IndicatorColor = System.Windows.Media.Colors.Transparent;

        // With a null instruction, the indicator keeps the empty text and transparent color set
        // above.
        if (this.ControlData.KnittingSystemInstruction != null)
        {
            // Farbeinstellung
            var colorSetKnittingSystem = DefaultColors.KnittingSystem;
            // The color table is indexed with the nullable instruction itself.
            this.IndicatorColor = colorSetKnittingSystem[this.ControlData.KnittingSystemInstruction];

            // Each named instruction gets its own short code, such as "S2" for S2 or "Y" for YCA
            // without overrun path; any other value falls to "-".
            switch (this.ControlData.KnittingSystemInstruction)
            {
                case IControlDataEnums.KnittingSystem.S0: this.IndicatorText = "S0"; break;
                case IControlDataEnums.KnittingSystem.S1: this.IndicatorText = "S1"; break;
                case IControlDataEnums.KnittingSystem.S2: this.IndicatorText = "S2"; break;
                case IControlDataEnums.KnittingSystem.S3: this.IndicatorText = "S3"; break;
                case IControlDataEnums.KnittingSystem.S4: this.IndicatorText = "S4"; break;
                case IControlDataEnums.KnittingSystem.S5: this.IndicatorText = "S5"; break;
                case IControlDataEnums.KnittingSystem.S6: this.IndicatorText = "S6"; break;
                case IControlDataEnums.KnittingSystem.YCAWithOverrunPath: this.IndicatorText = "-Y-"; break;
                case IControlDataEnums.KnittingSystem.YCAWithoutOverrunPath: this.IndicatorText = "Y"; break;
                default: this.IndicatorText = "-"; break;
            }
        }
    }

    #endregion
}
