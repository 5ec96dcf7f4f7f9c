using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// Settings of the pattern element window. Note that it registers under
/// MainWindowType.PatternShape, not a type named after the class.
/// </summary>
public class PatternElementOptionViewModel : FileOptionBaseViewModel, IPatternElementOptionViewModel
{
    public PatternElementOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel) 
        : base (parentViewModel, optionManagementViewModel, MainWindowType.PatternShape)
    {
    }

    /// <summary>
    /// Parameterless form for use without an owning project or option manager.
    /// </summary>
    public PatternElementOptionViewModel() : base(MainWindowType.PatternShape) { }
}
