/*
 * Settings of the grading shape window. It adds no members, so saving and loading are entirely the
 * base class's, under MainWindowType.GradingShape.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;
namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class GradingShapeOptionViewModel : FileOptionBaseViewModel, IGradingShapeOptionViewModel
{
    public GradingShapeOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel)
        : base(parentViewModel, optionManagementViewModel, MainWindowType.GradingShape)
    {
    }

    public GradingShapeOptionViewModel() : base(MainWindowType.GradingShape) { }
}
