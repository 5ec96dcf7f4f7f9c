/*
 * Header item for one knitting system in the cam modification view. It holds display flags set
 * from outside: collapsed, valid for the machine, and whether it is the first or last header. Each
 * setter stores and notifies only on a real change. SystemName is the enum value's text, and
 * SharedSizeSystemGroup joins the fixed prefix "sharedSizeGroup" with that text.
 */
using System.Windows;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Core.Modules.Translation.Helpers;
using Phx.Components.UI.Core.Utility.HelperClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl
{
  public class SystemHeaderModificationItemViewModel : BindingBase
  {
    private bool isValidForMachine;
    private bool isFirstHeaderItem;
    private bool isLastHeaderItem;
    /// <summary>
    /// Headers start collapsed.
    /// </summary>
    private bool isCollapsed = true;

    public SystemHeaderModificationItemViewModel(
      MachineCamModificationsViewModel parentViewModel,
      KnittingSystem knittingSystem)
    {
      ParentViewModel = parentViewModel;
      KnittingSystem = knittingSystem;
    }

    public MachineCamModificationsViewModel ParentViewModel { get; }

    public KnittingSystem KnittingSystem { get; }

    public bool IsCollapsed
    {
      get => isCollapsed;
      set
      {
        if (isCollapsed != value)
        {
          isCollapsed = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public bool IsValidForMachine
    {
      get => isValidForMachine;
      set
      {
        if (isValidForMachine == value)
          return;
        isValidForMachine = value;
        OnAutoPropertyChanged();
      }
    }

    public bool IsFirstHeaderItem
    {
      get => isFirstHeaderItem;
      set
      {
        // Compares through the property, which reads the same field, so this is a plain change
        // check.
        if (IsFirstHeaderItem == value)
          return;
        isFirstHeaderItem = value;
        OnAutoPropertyChanged();
      }
    }

    public bool IsLastHeaderItem
    {
      get => isLastHeaderItem;
      set
      {
        if (IsLastHeaderItem == value)
          return;
        isLastHeaderItem = value;
        OnAutoPropertyChanged();
      }
    }

    public string SystemName => KnittingSystem.ToString();

    /// <summary>
    /// Gives the same string as SystemModificationItemViewModel for the same system, so header and
    /// row use one group name.
    /// </summary>
    public string SharedSizeSystemGroup => "sharedSizeGroup" + KnittingSystem;
  }
}
