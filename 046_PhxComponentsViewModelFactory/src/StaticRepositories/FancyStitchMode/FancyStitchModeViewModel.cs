/*
 * Supplies the three FancyStitchMode choices for a drop-down. The repository constructor builds
 * one item per mode in a fixed order, and each item looks up its localized DisplayText from a
 * mode-specific translation key when it is constructed. No indicator text and no repository-level
 * information is set.
 */
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.FancyStitchMode;

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.PatternProject.FancyStitchMode"/>.
/// </summary>
public class FancyStitchModeItemViewModel :
    StaticRepositoryItem<Data.PatternData.PatternProject.FancyStitchMode>,
    IFancyStitchModeItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FancyStitchModeItemViewModel"/> class.
    /// </summary>
    /// <param name="fancyStitchMode">The value for this ViewModel.</param>
    public FancyStitchModeItemViewModel(Data.PatternData.PatternProject.FancyStitchMode fancyStitchMode)
    {
        // Assign Value before calling the setters, since SetLanguageDependentProperties reads it
        // to choose the key.
        Value = fancyStitchMode;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        var key = string.Empty;
        // Each mode maps to its own key ending in TextBoxDropItem; a mode outside these cases
        // keeps the initial key.
        switch (Value)
        {
            case Data.PatternData.PatternProject.FancyStitchMode.InFrontOfBasicColor:
                key = "FancyInFrontTextBoxDropItem";
                break;
            case Data.PatternData.PatternProject.FancyStitchMode.BehindBasicColor:
                key = "FancyBehindTextBoxDropItem";
                break;
            case Data.PatternData.PatternProject.FancyStitchMode.NotDistinguish:
                key = "FancyTextBoxDropItem";
                break;
        }

        // The translated entry is converted with ToString, so DisplayText holds whatever the
        // Translation indexer returns for the key.
        DisplayText = Translation[key].ToString();
    }

    protected override sealed void SetFixedProperties()
    {
        
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.PatternProject.FancyStitchMode"/>.
/// </summary>
public class FancyStitchModeViewModel : StaticRepository<IFancyStitchModeItemViewModel, Data.PatternData.PatternProject.FancyStitchMode>, 
                                        IFancyStitchModeViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="FancyStitchModeViewModel"/> class.
    /// </summary>
    public FancyStitchModeViewModel()
    {
        // The list order is the display order: in front of the basic color, behind it, then not
        // distinguished. New enum members are not picked up automatically.
        InternalItems = new AsyncObservableCollection<IFancyStitchModeItemViewModel>
        {
            CreateNewItem(Data.PatternData.PatternProject.FancyStitchMode.InFrontOfBasicColor),
            CreateNewItem(Data.PatternData.PatternProject.FancyStitchMode.BehindBasicColor),
            CreateNewItem(Data.PatternData.PatternProject.FancyStitchMode.NotDistinguish)
        };
    }

    internal sealed override IFancyStitchModeItemViewModel CreateNewItem(Data.PatternData.PatternProject.FancyStitchMode value)
    {
        // Each call returns a fresh item that its own constructor has already translated.
        return new FancyStitchModeItemViewModel(value);
    }

    #region Protected Methods

    protected override void SetBaseInformation()
    {
    }

    #endregion
}
