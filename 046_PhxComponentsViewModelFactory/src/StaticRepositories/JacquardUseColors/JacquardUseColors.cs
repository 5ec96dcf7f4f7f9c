/*
 * Provides the JacquardUseColors options MinimumPerRow, Suited and Similar as list items. The
 * repository walks every enum value and wraps each one in an item. Each item's constructor stores
 * the value, then derives a translated DisplayText and an untranslated IndicatorText from it. An
 * added enum member needs a case in both switches to get its texts.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseColors;

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.JacquardUseColors"/>.
/// </summary>
public class JacquardUseColorsItemViewModel :
    StaticRepositoryItem<Data.PatternData.Tables.JacquardUseColors>,
    IJacquardUseColorsItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="JacquardUseColorsItemViewModel"/> class.
    /// </summary>
    /// <param name="jacquardUseColors">The value for this ViewModel.</param>
    public JacquardUseColorsItemViewModel(Data.PatternData.Tables.JacquardUseColors jacquardUseColors)
    {
        // Must come before the setter calls, because both of them read Value.
        Value = jacquardUseColors;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        var key = string.Empty;
        // The key is JacquardUseColors_ plus the member name; for example, Suited looks up
        // JacquardUseColors_Suited.
        switch (Value)
        {    
            case Data.PatternData.Tables.JacquardUseColors.MinimumPerRow:
                key = "JacquardUseColors_MinimumPerRow";
                break;
            case Data.PatternData.Tables.JacquardUseColors.Suited:
                key = "JacquardUseColors_Suited";
                break;
            case Data.PatternData.Tables.JacquardUseColors.Similar:
                key = "JacquardUseColors_Similar";
                break;
        }

        DisplayText = Translation[key].ToString();
    }

    /// <summary>
    /// For all three cases IndicatorText equals the member name, and it is the same in every
    /// language.
    /// </summary>
    protected override sealed void SetFixedProperties()
    {
        switch (Value)
        {    
            case Data.PatternData.Tables.JacquardUseColors.MinimumPerRow:
                IndicatorText = "MinimumPerRow";
                break;
            case Data.PatternData.Tables.JacquardUseColors.Suited :
                IndicatorText = "Suited";
                break;
            case Data.PatternData.Tables.JacquardUseColors.Similar:
                IndicatorText = "Similar";
                break;
        }
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.JacquardUseColors"/>.
/// </summary>
public class JacquardUseColorsViewModel : StaticRepository<IJacquardUseColorsItemViewModel, Data.PatternData.Tables.JacquardUseColors>, 
                                          IJacquardUseColorsViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="JacquardUseColorsViewModel"/> class.
    /// </summary>
    public JacquardUseColorsViewModel()
    {
        InternalItems = new AsyncObservableCollection<IJacquardUseColorsItemViewModel>();
        // Items come out in the order of the enum's underlying values, as Enum.GetValues sorts
        // them.
        var values = Enum.GetValues(typeof(Data.PatternData.Tables.JacquardUseColors));
        // Casting each boxed value back to JacquardUseColors lets CreateNewItem take the typed
        // enum.
        foreach (Data.PatternData.Tables.JacquardUseColors value in values)
        {
            InternalItems.Add(CreateNewItem(value));
        }
    }

    internal sealed override IJacquardUseColorsItemViewModel CreateNewItem(Data.PatternData.Tables.JacquardUseColors value)
    {
        // Returns a new, fully initialized item for the given value.
        return new JacquardUseColorsItemViewModel(value);
    }

    #region Protected Methods

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }

    #endregion
}
