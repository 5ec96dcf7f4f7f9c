/*
 * Holds the header state for one knitting system in the cam function view: collapsed, valid for
 * the machine, first and last header. Each flag raises change notification only when its value
 * actually changes. Display strings are derived from the system enum value.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl;

public class SystemHeaderItemViewModel : BindingBase
{
  private bool isValidForMachine;

  private bool isFirstHeaderItem;

  private bool isLastHeaderItem;

  /// <summary>
  /// Headers start collapsed.
  /// </summary>
  private bool isCollapsed = true;

  public SystemHeaderItemViewModel(
    MachineCamFunctionsViewModel parentViewModel,
    IControlDataEnums.KnittingSystem knittingSystem)
  {
    this.ParentViewModel = parentViewModel;
    this.KnittingSystem = knittingSystem;
  }

  public MachineCamFunctionsViewModel ParentViewModel { get; }

  public IControlDataEnums.KnittingSystem KnittingSystem { get; }

  public bool IsCollapsed
  {
    get => this.isCollapsed;
    set
    {
      if (this.isCollapsed == value)
        return;
      this.isCollapsed = value;
      this.OnAutoPropertyChanged();
      // The parent is told after the change notification, so it sees the new collapsed state.
      this.ParentViewModel.OnSystemHeaderItemChanged(this);
    }
  }

  public bool IsValidForMachine
  {
    get => this.isValidForMachine;
    set
    {
      if (this.isValidForMachine == value)
        return;
      this.isValidForMachine = value;
      this.OnAutoPropertyChanged();
    }
  }

  public bool IsFirstHeaderItem
  {
    get => this.isFirstHeaderItem;
    set
    {
      if (this.IsFirstHeaderItem == value)
        return;
      this.isFirstHeaderItem = value;
      this.OnAutoPropertyChanged();
    }
  }

  public bool IsLastHeaderItem
  {
    get => this.isLastHeaderItem;
    set
    {
      if (this.IsLastHeaderItem == value)
        return;
      this.isLastHeaderItem = value;
      this.OnAutoPropertyChanged();
    }
  }

  public string SystemName => this.KnittingSystem.ToString();

  /// <summary>
  /// Produces the same string that SystemItemViewModel builds for the same system, so headers and
  /// rows can be matched by this key.
  /// </summary>
  public string SharedSizeSystemGroup => "sharedSizeGroup" + this.KnittingSystem.ToString();
}
