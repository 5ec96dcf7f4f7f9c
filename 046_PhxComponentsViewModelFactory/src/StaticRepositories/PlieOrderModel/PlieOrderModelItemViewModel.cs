/*
 * Wraps one PlieOrderModel value as a repository item whose label comes from the translation
 * table. The constructor stores the value first and only then fills the texts, because the switch
 * reads Value.
 */
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieOrderModel;

public class PlieOrderModelItemViewModel : StaticRepositoryItem<Data.PatternData.Yarn.PlieOrderModel>, IPlieOrderModelItemViewModel
{
    #region Constructors and Destructor

    public PlieOrderModelItemViewModel(Data.PatternData.Yarn.PlieOrderModel PlieOrderModel)
    {
        Value = PlieOrderModel;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    #endregion

    #region Implementation of abstract Methods

    protected sealed override void SetLanguageDependentProperties()
    {
        // Any value other than these two matches no case and leaves both texts at their earlier
        // values.
        switch (Value)
        {
            case Data.PatternData.Yarn.PlieOrderModel.Sequential:
                DisplayText = Translation["YarnElement_Label_PlieOrderModel_Sequential"].ToString();
                // The indicator reuses the translated label rather than a short symbol, so the two
                // texts always match for this item.
                IndicatorText = DisplayText;
                break;

            case Data.PatternData.Yarn.PlieOrderModel.Interleaved:
                DisplayText = Translation["YarnElement_Label_PlieOrderModel_Interleaved"].ToString();
                IndicatorText = DisplayText;
                break;
        }
    }

    protected sealed override void SetFixedProperties()
    {
    }

    #endregion
}
