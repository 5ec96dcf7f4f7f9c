/*
 * Turns one nullable power tension settings mode into an item with display and indicator texts.
 * The constructor stores Value before calling the sealed setup methods, since the switch reads it.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;

public class PowerTensionSettingsModeItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.PowerTensionSettingsMode?>,
    IPowerTensionSettingsModeItemViewModel
{
    #region Constructors and Destructor

    public PowerTensionSettingsModeItemViewModel(Data.PatternData.Tables.PowerTensionSettingsMode? powerTensionSettingsMode)
    {
        Value = powerTensionSettingsMode;

        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    #endregion

    #region Methods

    protected sealed override void SetLanguageDependentProperties()
    {
        // A null Value or an unlisted member matches no case and leaves both texts unchanged.
        switch (Value)
        {
            // Fixed and Variable use fixed symbols and need no translation; only SwingStroke
            // is translated.
            case Data.PatternData.Tables.PowerTensionSettingsMode.Fixed:
                IndicatorText = "!";
                DisplayText = "!";
                break;
            case Data.PatternData.Tables.PowerTensionSettingsMode.SwingStroke:
                // SwingStroke looks up the same translation key twice, so its display and
                // indicator texts are equal.
                DisplayText = Translation["StitchLengthTable_PtsExtraRow"].ToString();
                IndicatorText = Translation["StitchLengthTable_PtsExtraRow"].ToString();
                break;
            case Data.PatternData.Tables.PowerTensionSettingsMode.Variable:
                DisplayText = "==";
                IndicatorText = "==";
                break;
        }
    }

    /// <summary>
    /// Nothing here is fixed data; all texts are set in the language-dependent method.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
    }
    #endregion
}
