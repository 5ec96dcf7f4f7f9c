/*
 * Builds the display item for one YPI instruction kind. The constructor sets Value and then runs
 * both setters. SetLanguageDependentProperties picks a translation key for Key, Q or Qw.
 * SetFixedProperties gives all three the placeholder icon Dummy16 with its white variant, and
 * gives Q and Qw the same default colors the weft yarn flags use for Q and Qw.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YpiInstructionKind;

public class YpiInstructionKindItemViewModel : StaticRepositoryItem<Data.PatternData.State.YpiInstructionKind>, IYpiInstructionKindItemViewModel
{
    public YpiInstructionKindItemViewModel(Data.PatternData.State.YpiInstructionKind ypiInstructionKind)
    {
        Value = ypiInstructionKind;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // A kind with no case keeps this empty key.
        var languageTag = string.Empty;

        switch (Value)
        {
            case Data.PatternData.State.YpiInstructionKind.Key:
                languageTag = "YpiInstructionKind_Key";
                break;
            case Data.PatternData.State.YpiInstructionKind.Q:
                languageTag = "YpiInstructionKind_Q";
                break;
            case Data.PatternData.State.YpiInstructionKind.Qw:
                languageTag = "YpiInstructionKind_Qw";
                break;
        }

        DisplayText = Translation[languageTag].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
        switch (Value)
        {
        // Key gets an icon but no IndicatorColor; only Q and Qw set a color here.
        case Data.PatternData.State.YpiInstructionKind.Key:
            IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
            // The white icon name is the normal icon name followed by an underscore and the White
            // display color name.
            IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            break;
        case Data.PatternData.State.YpiInstructionKind.Q:
            IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQ;
            IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
            IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            break;
        case Data.PatternData.State.YpiInstructionKind.Qw:
            IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQw;
            IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
            IndicatorWhiteIconResource = IndicatorIconResource + $"_{Constants.DisplayColors.White}";
            break;
        }
    }
}
