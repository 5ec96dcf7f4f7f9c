/*
 * View model for the file options of the DesignPattern main window. Its two constructors differ
 * only in whether they pass the parent project and the option manager to FileOptionBaseViewModel
 * along with MainWindowType.DesignPattern.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class DesignPatternOptionViewModel : FileOptionBaseViewModel, IDesignPatternOptionViewModel
{

  public DesignPatternOptionViewModel(PatternProjectDataViewModel parentViewModel,
                                      OptionManagementViewModel optionManagementViewModel)
    : base(parentViewModel, optionManagementViewModel, MainWindowType.DesignPattern)
  {
  }

  public DesignPatternOptionViewModel()
    : base(MainWindowType.DesignPattern) {}
}
