using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// Settings of the pattern element window. Note that it registers under
/// MainWindowType.PatternElement, not a type named after the class.
/// </summary>
public class PatternElementOptionViewModel : FileOptionBaseViewModel, IPatternElementOptionViewModel
{
    public PatternElementOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel) 
        : base (parentViewModel, optionManagementViewModel, MainWindowType.PatternElement)
    {
    }

    /// <summary>
    /// Parameterless form for use without an owning project or option manager.
    /// </summary>
    public PatternElementOptionViewModel() : base(MainWindowType.PatternElement) { }
}
