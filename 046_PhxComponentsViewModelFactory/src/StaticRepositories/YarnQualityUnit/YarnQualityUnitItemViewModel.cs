/*
 * Builds the display item for one yarn quality unit, with a long translated name for the list and
 * a short indicator abbreviation. The switch works on the unit's integer value rather than on its
 * enum names.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;

public class YarnQualityUnitItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.YarnQualityUnit>, IYarnQualityUnitItemViewModel
{
    public YarnQualityUnitItemViewModel(Data.PatternData.Tables.YarnQualityUnit yarnQualityUnit)
    {
        Value = yarnQualityUnit;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        var languageTag = string.Empty;

        // For example, a unit with underlying value -1 gets key Nm_extended and indicator Nm.
        // Value 3 is the only unit whose abbreviation is itself translated. An unlisted value
        // keeps the empty key and leaves IndicatorText unset.
        switch ((int)Value)
        {
            case 1:
                languageTag = "Tex_extended";
                IndicatorText = "Tex";
                break;
            case -1:
                languageTag = "Nm_extended";
                IndicatorText = "Nm";
                break;
            case 2:
                languageTag = "YarnQualityUnit_DTEX";
                IndicatorText = "Dtex";
                break;
            case 3:
                languageTag = "YarnQualityUnit_NEC";
                IndicatorText = Translation["YarnQualityUnit_NEC_ShortVersion"].ToString();
                break;
            case 4:
                languageTag = "YarnQualityUnit_NEW";
                IndicatorText = "NeW";
                break;
            case 5:
                languageTag = "YarnQualityUnit_DEN";
                IndicatorText = "Den";
                break;
        }

        DisplayText = Translation[languageTag].ToString();
    }

    protected sealed override void SetFixedProperties()
    {

    }
}
