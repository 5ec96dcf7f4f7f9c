/*
 * Turns one weft yarn flag into an item for a selection list. The constructor stores the flag and
 * then fills the display properties from it. SetLanguageDependentProperties does all the work: it
 * pairs each flag with a text and with either a color from the application's default colors or,
 * for Empty, a delete icon. SetFixedProperties adds nothing.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;

public class WeftYarnFlagsItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.WeftYarnFlags>, IWeftYarnFlagsItemViewModel
{
    public WeftYarnFlagsItemViewModel(Data.PatternData.Tables.WeftYarnFlags weftYarnFlags)
    {
        // Value is assigned before both setters run because each of them switches on it.
        Value = weftYarnFlags;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        switch (Value)
        {
            // Empty is the only flag whose text is translated; the Q variants show their literal
            // names.
            case Data.PatternData.Tables.WeftYarnFlags.Empty:
                DisplayText = Translation["WeftYarnFlagsItemVM_Empty"].ToString();
                IndicatorIconResource = Application.PhxBaseResourceProvider.DeleteFlag8;
                break;
            case Data.PatternData.Tables.WeftYarnFlags.Q:
                DisplayText = "Q";
                IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQ;
                break;
            case Data.PatternData.Tables.WeftYarnFlags.Qw:
                DisplayText = "Qw";
                IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQw;
                break;
            case Data.PatternData.Tables.WeftYarnFlags.Qs:
                DisplayText = "Qs";
                IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQs;
                break;
            // Qt1, Qt2 and Qt3 share ColorYpiQt and differ only in their text. A flag not listed
            // here leaves the text, icon and color untouched.
            case Data.PatternData.Tables.WeftYarnFlags.Qt1:
                DisplayText = "Qt1";
                IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQt;
                break;
            case Data.PatternData.Tables.WeftYarnFlags.Qt2:
                DisplayText = "Qt2";
                IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQt;
                break;
            case Data.PatternData.Tables.WeftYarnFlags.Qt3:
                DisplayText = "Qt3";
                IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQt;
                break;
        }
    }

    protected sealed override void SetFixedProperties()
    {

    }
}
