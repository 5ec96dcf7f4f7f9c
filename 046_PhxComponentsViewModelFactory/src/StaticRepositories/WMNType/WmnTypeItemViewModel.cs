using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WMNType;

/// <summary>
/// List entry for a WMN type. The value is nullable, and the texts are the enum names, not
/// translations.
/// </summary>
public class WmnTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.WMNType?>, IWmnTypeItemViewModel
{
    public WmnTypeItemViewModel(Data.PatternData.Tables.WMNType? wmnType)
    {
        Value = wmnType;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // A null value matches no case, so its texts are left unset.
        switch (Value)
        {
            // case Data.PatternData.Tables.WMNType.Horizontal: (other version)
            //     DisplayText = Value.ToString();
            //     break;
            // case Data.PatternData.Tables.WMNType.Vertical: (other version)
            //     DisplayText = Value.ToString();
            //     break;
        }
    }

    protected sealed override void SetFixedProperties()
    {
        switch (Value)
        {
            // case Data.PatternData.Tables.WMNType.Horizontal: (other version)
            //     IndicatorText = Value.ToString();
            //     break;
            // case Data.PatternData.Tables.WMNType.Vertical: (other version)
            //     IndicatorText = Value.ToString();
            //     break;
        }
    }
}
