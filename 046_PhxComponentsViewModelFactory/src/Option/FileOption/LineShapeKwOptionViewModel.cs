/*
 * Settings of the LineShapeKw window. It adds no members, so saving and loading are entirely the
 * base class's, under MainWindowType.LineShapeKw.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class LineShapeKwOptionViewModel : FileOptionBaseViewModel, ILineShapeKwOptionViewModel
{
    public LineShapeKwOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel)
        : base (parentViewModel, optionManagementViewModel, MainWindowType.LineShapeKw)
    {
    }

    public LineShapeKwOptionViewModel() : base(MainWindowType.LineShapeKw) { }
}
