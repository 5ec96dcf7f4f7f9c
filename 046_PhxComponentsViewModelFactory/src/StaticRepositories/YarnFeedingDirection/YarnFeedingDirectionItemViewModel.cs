/*
 * Builds the display item for one yarn feeding direction. The direction picks a translation key
 * and an icon, and that one key fills both the display text and the indicator text. FromTopLeft
 * and FromTopRight both use the placeholder icon Dummy16.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;

public class YarnFeedingDirectionItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.YarnFeedingDirection>, IYarnFeedingDirectionItemViewModel
{
    public YarnFeedingDirectionItemViewModel(Data.PatternData.Tables.YarnFeedingDirection yarnFeedingDirection)
    {
        Value = yarnFeedingDirection;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // A value that matches no case keeps this empty key and gets no icon.
        var languageTag = string.Empty;

        switch (Value)
        {
            case Data.PatternData.Tables.YarnFeedingDirection.FromLeft:
                languageTag = "YarnFeedingDirection_FromLeft";
                IndicatorIconResource = Application.PhxBaseResourceProvider.KnitOutToRight16;
                break;
            case Data.PatternData.Tables.YarnFeedingDirection.FromRight:
                languageTag = "YarnFeedingDirection_FromRight";
                IndicatorIconResource = Application.PhxBaseResourceProvider.KnitOutToLeft16;
                break;
            case Data.PatternData.Tables.YarnFeedingDirection.FromTopLeft:
                languageTag = "YarnFeedingDirection_FromTopLeft";
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                break;
            case Data.PatternData.Tables.YarnFeedingDirection.FromTopRight:
                languageTag = "YarnFeedingDirection_FromTopRight";
                IndicatorIconResource = Application.PhxBaseResourceProvider.Dummy16;
                break;
        }
        // The same lookup feeds both texts, so for any language they are identical.
        DisplayText = Translation[languageTag].ToString();
        IndicatorText = Translation[languageTag].ToString();
    }

    protected sealed override void SetFixedProperties()
    {

    }
}
