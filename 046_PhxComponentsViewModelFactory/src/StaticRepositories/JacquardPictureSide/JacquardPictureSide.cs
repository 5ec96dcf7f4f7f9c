/*
 * Lists the JacquardPictureSide choices of front, back and both. The repository creates one item
 * for each enum member, and every item sets a localized DisplayText and a fixed IndicatorText from
 * its value while it is constructed. The text lookups are switches over the three members, while
 * the list itself comes from the enum.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardPictureSide;

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.JacquardPictureSide"/>.
/// </summary>
public class JacquardPictureSideItemViewModel :
    StaticRepositoryItem<Data.PatternData.Tables.JacquardPictureSide>,
    IJacquardPictureSideItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="JacquardPictureSideItemViewModel"/> class.
    /// </summary>
    /// <param name="jacquardUseColors">The value for this ViewModel.</param>
    public JacquardPictureSideItemViewModel(Data.PatternData.Tables.JacquardPictureSide jacquardUseColors)
    {
        // Set Value before the two setters, which both branch on it.
        Value = jacquardUseColors;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        var key = string.Empty;
        // Each key is JacquardPictureSide_ followed by the member name; for example, Back gives
        // JacquardPictureSide_Back.
        switch (Value)
        {
            case Data.PatternData.Tables.JacquardPictureSide.Front:
                key = "JacquardPictureSide_Front";
                break;
            case Data.PatternData.Tables.JacquardPictureSide.Back:
                key = "JacquardPictureSide_Back";
                break;
            case Data.PatternData.Tables.JacquardPictureSide.FrontAndBack:
                key = "JacquardPictureSide_FrontAndBack";
                break;
        }

        DisplayText = Translation[key].ToString();
    }

    protected override sealed void SetFixedProperties()
    {
        // Indicator texts are fixed English strings. FrontAndBack is written with spaces as Front
        // and Back, so it differs from the member name.
        switch (Value)
        {
            case Data.PatternData.Tables.JacquardPictureSide.Front:
                IndicatorText = "Front";
                break;
            case Data.PatternData.Tables.JacquardPictureSide.Back:
                IndicatorText = "Back";
                break;
            case Data.PatternData.Tables.JacquardPictureSide.FrontAndBack:
                IndicatorText = "Front and Back";
                break;
        }
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.JacquardPictureSide"/>.
/// </summary>
public class JacquardPictureSideViewModel : StaticRepository<IJacquardPictureSideItemViewModel, Data.PatternData.Tables.JacquardPictureSide>, 
                                          IJacquardPictureSideViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="JacquardPictureSideViewModel"/> class.
    /// </summary>
    public JacquardPictureSideViewModel()
    {
        InternalItems = new AsyncObservableCollection<IJacquardPictureSideItemViewModel>();
        // Enum.GetValues yields the members ordered by underlying value, and that order sets the
        // display order.
        var values = Enum.GetValues(typeof(Data.PatternData.Tables.JacquardPictureSide));
        foreach (Data.PatternData.Tables.JacquardPictureSide value in values)
        {
            // Each item is translated on creation, so the list is ready to show once the
            // constructor returns.
            InternalItems.Add(CreateNewItem(value));
        }
    }

    internal sealed override IJacquardPictureSideItemViewModel CreateNewItem(Data.PatternData.Tables.JacquardPictureSide value)
    {
        // Overrides the base factory so that items are built as JacquardPictureSideItemViewModel.
        return new JacquardPictureSideItemViewModel(value);
    }

    #region Protected Methods

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }

    #endregion
}
