/*
 * View model for the file options of the ElementRepetition main window. Both constructors pass
 * MainWindowType.ElementRepetition to FileOptionBaseViewModel, and only the first one also hands
 * over the parent project and the option manager.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class ColorArrangeElementOptionViewModel : FileOptionBaseViewModel, IColorArrangeElementOptionViewModel
{


  public ColorArrangeElementOptionViewModel(PatternProjectDataViewModel parentViewModel,
                                            OptionManagementViewModel optionManagementViewModel)
    : base(parentViewModel, optionManagementViewModel, MainWindowType.ElementRepetition)
  {
  }

  /// <summary>
  /// The parameterless form passes no parent view model or option manager, only the window type.
  /// </summary>
  public ColorArrangeElementOptionViewModel()
    : base(MainWindowType.ElementRepetition) {}
}
