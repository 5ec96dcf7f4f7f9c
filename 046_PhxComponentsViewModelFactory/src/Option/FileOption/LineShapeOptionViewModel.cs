/*
 * Settings of the line shape window. It adds no members, so saving and loading are entirely the
 * base class's, under MainWindowType.LineShape.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class LineShapeOptionViewModel : FileOptionBaseViewModel, ILineShapeOptionViewModel
{
    public LineShapeOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel)
        : base (parentViewModel, optionManagementViewModel, MainWindowType.LineShape)
    {
    }
    public LineShapeOptionViewModel() : base(MainWindowType.LineShape) { }
}
