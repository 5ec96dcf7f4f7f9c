/*
 * Settings of the McJacquard window. It adds no members, so saving and loading are entirely the
 * base class's, under MainWindowType.McJacquard.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;
namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class McJacquardOptionViewModel : FileOptionBaseViewModel, IMcJacquardOptionViewModel
{
    public McJacquardOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel)
        : base(parentViewModel, optionManagementViewModel, MainWindowType.McJacquard)
    {
    }

    public McJacquardOptionViewModel() : base(MainWindowType.McJacquard) { }

}
