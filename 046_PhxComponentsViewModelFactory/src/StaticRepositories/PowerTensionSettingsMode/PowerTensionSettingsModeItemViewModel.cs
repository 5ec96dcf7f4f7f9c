using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;

/// <summary>
/// Tension settings mode option; the value type is nullable, but the repository only creates items
/// for the three listed modes.
/// </summary>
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
        switch (Value)
        {
            // Mandatory and Unavailable use fixed symbols and need no translation; only Optional
            // is translated.
            case Data.PatternData.Tables.PowerTensionSettingsMode.Mandatory:
                IndicatorText = "!";
                DisplayText = "!";
                break;
            case Data.PatternData.Tables.PowerTensionSettingsMode.Optional:
                // Label and indicator share one translation key, so both show the same text.
                DisplayText = Translation["StitchLengthTable_PtsExtraRow"].ToString();
                IndicatorText = Translation["StitchLengthTable_PtsExtraRow"].ToString();
                break;
            case Data.PatternData.Tables.PowerTensionSettingsMode.Unavailable:
                DisplayText = "==";
                IndicatorText = "==";
                break;
        }
    }

    protected sealed override void SetFixedProperties()
    {
    }
    #endregion
}
