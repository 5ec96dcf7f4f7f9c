using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// Settings of the knitting arrange window. It adds no members, so saving and loading are entirely
/// the base class's, under MainWindowType.KnittingArrangeElement.
/// </summary>
public class KnittingArrangeElementOptionViewModel : FileOptionBaseViewModel, IKnittingArrangeElementOptionViewModel
{

    public KnittingArrangeElementOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel)
        : base(parentViewModel, optionManagementViewModel, MainWindowType.KnittingArrangeElement)
    { }

    /// <summary>
    /// Parameterless form for use without a parent project view model or option manager.
    /// </summary>
    public KnittingArrangeElementOptionViewModel() : base(MainWindowType.KnittingArrangeElement) { }

}
