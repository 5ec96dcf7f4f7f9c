/*
 * Builds the display item for one yarn rotation model, Automatic or Manual. Its translated key
 * fills both the display text and the indicator text.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnRotationModel;

public class YarnRotationModelItemViewModel : StaticRepositoryItem<Data.PatternData.Yarn.YarnRotationModel>, IYarnRotationModelItemViewModel
{
    public YarnRotationModelItemViewModel(Data.PatternData.Yarn.YarnRotationModel YarnRotationModel)
    {
        Value = YarnRotationModel;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        string languageTag = string.Empty;

        switch (Value)
        {
            case Data.PatternData.Yarn.YarnRotationModel.Automatic:
                languageTag = "YarnRotationModel_Automatic";
                break;
            case Data.PatternData.Yarn.YarnRotationModel.Manual:
                languageTag = "YarnRotationModel_Manual";
                break;
        }

        // Any other value keeps the empty key for both texts.
        DisplayText = Translation[languageTag].ToString();
        IndicatorText = Translation[languageTag].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
    }
}
