/*
 * Offers the KnitInSetting options as list items. The repository enumerates the enum and creates
 * one item per member, and each item fills only a translated DisplayText from its value. Its
 * translation keys carry the YarnCarrierDialog_ComboBox_ prefix rather than one derived from the
 * enum name.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnitInSetting;

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.KnitInSetting"/>.
/// </summary>
public class KnitInSettingItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.KnitInSetting>, IKnitInSettingItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="KnitInSettingItemViewModel"/> class.
    /// </summary>
    /// <param name="knitInSetting">The value for this ViewModel.</param>
    public KnitInSettingItemViewModel(Data.PatternData.Tables.KnitInSetting knitInSetting)
    {
        // Store the value before translating, since SetLanguageDependentProperties switches on it.
        Value = knitInSetting; 

        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        var key = string.Empty;
        // Only StopAtShapeEdge and StopAtSenEdge have keys; any other member keeps an empty key.
        switch (Value)
        {    
            case Data.PatternData.Tables.KnitInSetting.StopAtShapeEdge:
                key = "YarnCarrierDialog_ComboBox_YgHomeAtShapeEdge";
                break;
            case Data.PatternData.Tables.KnitInSetting.StopAtSenEdge:
                key = "YarnCarrierDialog_ComboBox_YgHomeAtSenEdge";
                break;
        }

        DisplayText = Translation[key].ToString();   
    }

    /// <summary>
    /// Nothing fixed is set, so these items get no IndicatorText from this class.
    /// </summary>
    protected override sealed void SetFixedProperties()
    {
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.KnitInSetting"/>.
/// </summary>
public class KnitInSettingViewModel : StaticRepository<IKnitInSettingItemViewModel, Data.PatternData.Tables.KnitInSetting>, 
                                     IKnitInSettingViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="KnitInSettingViewModel"/> class.
    /// </summary>
    public KnitInSettingViewModel()
    {
        InternalItems = new AsyncObservableCollection<IKnitInSettingItemViewModel>();
        // Every enum member becomes an item, in underlying-value order, including any member
        // without a case above.
        var values = Enum.GetValues(typeof(Data.PatternData.Tables.KnitInSetting));
        foreach (Data.PatternData.Tables.KnitInSetting value in values)
        {
            InternalItems.Add(CreateNewItem(value));
        }
    }

    internal sealed override IKnitInSettingItemViewModel CreateNewItem(Data.PatternData.Tables.KnitInSetting value)
    {
        // Returns a new item that its constructor has already translated.
        return new KnitInSettingItemViewModel(value);
    }

    #region Protected Methods

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }

    #endregion
}
