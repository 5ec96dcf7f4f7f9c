/*
 * Holds the active and machine-valid flags for one function on one needle bed in one carriage
 * direction. A real change of IsActive sends the parent CamFunctionStateViewModel a
 * CamFunctionInfo with only the direction and new value, after this property's own notification. A
 * change of IsValidOnMachine only asks the parent to refresh its combined validity.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Core.Modules.Translation.Helpers;
using Phx.Components.UI.Core.Utility.HelperClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl
{
  public class CamFunctionStateItemViewModel : BindingBase
  {
    private bool isActive;
    private bool isValidOnMachine;

    public CamFunctionStateItemViewModel(CamFunctionStateViewModel parentViewModel, SysFunction systemFunction, NeedleBed needleBed, CarriageDirection carriageDirection)
    {
      ParentViewModel = parentViewModel;
      SystemFunction = systemFunction;
      NeedleBed = needleBed;
      CarriageDirection = carriageDirection;
    }
    public CamFunctionStateViewModel ParentViewModel { get; }

    public NeedleBed NeedleBed { get; }

    public SysFunction SystemFunction { get; }

    public CarriageDirection CarriageDirection { get; }


    public bool IsActive
    {
      get => isActive;
      set
      {
        if (isActive != value)
        {
          isActive = value;
          OnAutoPropertyChanged();
          // Only direction and IsActive are filled; the bed, function and system are added by the
          // parent levels.
          ParentViewModel.OnCamFunctionStateChanged(new CamFunctionInfo{ CarriageDirection = CarriageDirection, IsActive = IsActive});
        }
      }
    }

    public bool IsValidOnMachine
    {
      get => isValidOnMachine;
      set
      {
        if (isValidOnMachine != value)
        {
          isValidOnMachine = value;
          OnAutoPropertyChanged();
          // No CamFunctionInfo is sent for a validity change; only the parent's combined
          // IsValidOnMachine is re-raised.
          ParentViewModel.UpdateIsValidOnMachine();
        }
      }
    }
  }
}
