/*
 * Offers every GradientModeKind as a selectable item. The repository enumerates the enum and
 * creates one item per member. Each item derives a translated DisplayText and a fixed,
 * untranslated IndicatorText from its value, both set once in the item constructor in that order.
 * The eight cases in each switch have to match the enum's members, because the list follows the
 * enum while the texts follow the switches.
 */
using System;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.GradientModeKind;

/// <summary>
/// ViewModel for a <see cref="Native.Drawing.GradientModeKind"/>.
/// </summary>
public class GradientModeKindItemViewModel :
    StaticRepositoryItem<Native.Drawing.GradientModeKind>,
    IGradientModeKindItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GradientModeKindItemViewModel"/> class.
    /// </summary>
    /// <param name="gradientMode">The value for this ViewModel.</param>
    public GradientModeKindItemViewModel(Native.Drawing.GradientModeKind gradientMode)
    {
        // Value comes first because both setter methods below switch on it.
        Value = gradientMode;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        var key = string.Empty;

        // Keys follow the pattern GradientModeKind_ plus the member name; for example,
        // LinearUpwards looks up GradientModeKind_LinearUpwards.
        switch (Value)
        {    
            case Native.Drawing.GradientModeKind.SolidRectangle:          key = "GradientModeKind_SolidRectangle";       break;
            case Native.Drawing.GradientModeKind.SolidRadial            : key = "GradientModeKind_SolidRadial";          break;
            case Native.Drawing.GradientModeKind.RadialOutwards         : key = "GradientModeKind_RadialOutwards";       break;
            case Native.Drawing.GradientModeKind.RadialInwards          : key = "GradientModeKind_RadialInwards";        break;
            case Native.Drawing.GradientModeKind.LinearLeftwards        : key = "GradientModeKind_LinearLeftwards";      break;
            case Native.Drawing.GradientModeKind.LinearRightwards       : key = "GradientModeKind_LinearRightwards";     break;
            case Native.Drawing.GradientModeKind.LinearUpwards          : key = "GradientModeKind_LinearUpwards";        break;
            case Native.Drawing.GradientModeKind.LinearDownwards        : key = "GradientModeKind_LinearDownwards";      break;
        }

        DisplayText = Translation[key].ToString();   
    }

    protected override sealed void SetFixedProperties()
    {
        // IndicatorText is the bare member name and does not depend on the language, so it is set
        // here rather than together with DisplayText.
        switch (Value)
        {    
            case Native.Drawing.GradientModeKind.SolidRectangle:        IndicatorText = "SolidRectangle";        break;
            case Native.Drawing.GradientModeKind.SolidRadial          : IndicatorText = "SolidRadial";           break;
            case Native.Drawing.GradientModeKind.RadialOutwards       : IndicatorText = "RadialOutwards";        break;
            case Native.Drawing.GradientModeKind.RadialInwards        : IndicatorText = "RadialInwards";         break;
            case Native.Drawing.GradientModeKind.LinearLeftwards      : IndicatorText = "LinearLeftwards";       break;
            case Native.Drawing.GradientModeKind.LinearRightwards     : IndicatorText = "LinearRightwards";      break;
            case Native.Drawing.GradientModeKind.LinearUpwards        : IndicatorText = "LinearUpwards";         break;
            case Native.Drawing.GradientModeKind.LinearDownwards      : IndicatorText = "LinearDownwards";       break;
        }
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Native.Drawing.GradientModeKind"/>.
/// </summary>
public class GradientModeKindViewModel : StaticRepository<IGradientModeKindItemViewModel, Native.Drawing.GradientModeKind>, 
                                          IGradientModeKindViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="GradientModeKindViewModel"/> class.
    /// </summary>
    public GradientModeKindViewModel()
    {
        // The collection is assigned before the loop, so each item is added straight to
        // InternalItems.
        InternalItems = new AsyncObservableCollection<IGradientModeKindItemViewModel>();
        // Enum.GetValues returns the members sorted by their underlying value, so the item order
        // follows the numeric values rather than the declaration order.
        var values = Enum.GetValues(typeof(Native.Drawing.GradientModeKind));
        // A member added to the enum gets an item automatically. Without a matching case in both
        // switches, though, its key stays empty and its IndicatorText is not set.
        foreach (Native.Drawing.GradientModeKind value in values)
        {
            InternalItems.Add(CreateNewItem(value));
        }
    }

    internal sealed override IGradientModeKindItemViewModel CreateNewItem(Native.Drawing.GradientModeKind value)
    {
        // Creates an item whose texts are already filled in by its constructor.
        return new GradientModeKindItemViewModel(value);
    }

    #region Protected Methods

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }

    #endregion
}
