/*
 * Builds the list of JacquardUseOfStitchLength choices FromPattern, FromKe and UserDefined. The
 * repository enumerates all enum members and makes one item per member. Each item fixes a
 * translated DisplayText and a constant IndicatorText from its value during construction. The
 * switches cover three members; any other value leaves its key empty and its IndicatorText unset.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseOfStitchLength;

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.JacquardUseOfStitchLength"/>.
/// </summary>
public class JacquardUseOfStitchLengthItemViewModel :
    StaticRepositoryItem<Data.PatternData.Tables.JacquardUseOfStitchLength>,
    IJacquardUseOfStitchLengthItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="JacquardUseOfStitchLengthItemViewModel"/> class.
    /// </summary>
    /// <param name="jacquardUseColors">The value for this ViewModel.</param>
    public JacquardUseOfStitchLengthItemViewModel(Data.PatternData.Tables.JacquardUseOfStitchLength jacquardUseColors)
    {
        // The parameter is named jacquardUseColors but holds a JacquardUseOfStitchLength. It must
        // be stored before the setters run, since they switch on Value.
        Value = jacquardUseColors;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        var key = string.Empty;
        // Keys are JacquardUseOfStitchLength_ plus the member name; for example, FromKe maps to
        // JacquardUseOfStitchLength_FromKe.
        switch (Value)
        {
            case Data.PatternData.Tables.JacquardUseOfStitchLength.FromPattern:
                key = "JacquardUseOfStitchLength_FromPattern";
                break;
            case Data.PatternData.Tables.JacquardUseOfStitchLength.FromKe:
                key = "JacquardUseOfStitchLength_FromKe";
                break;
            case Data.PatternData.Tables.JacquardUseOfStitchLength.UserDefined:
                key = "JacquardUseOfStitchLength_UserDefined";
                break;
        }

        // Calling ToString on the indexer result turns the translation entry into the shown text.
        DisplayText = Translation[key].ToString();
    }

    /// <summary>
    /// IndicatorText mirrors the member name and does not go through Translation.
    /// </summary>
    protected override sealed void SetFixedProperties()
    {
        switch (Value)
        {
            case Data.PatternData.Tables.JacquardUseOfStitchLength.FromPattern:
                IndicatorText = "FromPattern";
                break;
            case Data.PatternData.Tables.JacquardUseOfStitchLength.FromKe:
                IndicatorText = "FromKe";
                break;
            case Data.PatternData.Tables.JacquardUseOfStitchLength.UserDefined:
                IndicatorText = "UserDefined";
                break;
        }
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.JacquardUseOfStitchLength"/>.
/// </summary>
public class JacquardUseOfStitchLengthViewModel : StaticRepository<IJacquardUseOfStitchLengthItemViewModel, Data.PatternData.Tables.JacquardUseOfStitchLength>, 
                                                  IJacquardUseOfStitchLengthViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="JacquardUseOfStitchLengthViewModel"/> class.
    /// </summary>
    public JacquardUseOfStitchLengthViewModel()
    {
        InternalItems = new AsyncObservableCollection<IJacquardUseOfStitchLengthItemViewModel>();
        // Enum.GetValues orders the members by underlying value, and that order becomes the list
        // order.
        var values = Enum.GetValues(typeof(Data.PatternData.Tables.JacquardUseOfStitchLength));
        foreach (Data.PatternData.Tables.JacquardUseOfStitchLength value in values)
        {
            // Items are added straight into InternalItems, which was assigned just before the
            // loop.
            InternalItems.Add(CreateNewItem(value));
        }
    }

    internal sealed override IJacquardUseOfStitchLengthItemViewModel CreateNewItem(Data.PatternData.Tables.JacquardUseOfStitchLength value)
    {
        // Each value gets its own new item; the repository does not reuse instances.
        return new JacquardUseOfStitchLengthItemViewModel(value);
    }

    #region Protected Methods

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }

    #endregion
}
