/*
 * Groups the two carriage-direction items for one function on one needle bed and exposes their
 * combined state. CamFunctionCollectiveState is null when the two directions differ and otherwise
 * their shared value; setting it changes both directions inside one TransactionUnit. Child changes
 * pass through OnCamFunctionStateChanged, which adds the bed before forwarding to the parent
 * CamFunctionItemViewModel and then re-raises the combined properties.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl
{
  public class CamFunctionStateViewModel : BindingBase
  {
    /// <summary>
    /// The group starts collapsed.
    /// </summary>
    private bool isCollapsed = true;

    public CamFunctionStateViewModel(CamFunctionItemViewModel parentViewModel, SysFunction systemFunction, NeedleBed needleBed)
    {
      ParentViewModel = parentViewModel;
      SystemFunction = systemFunction;
      NeedleBed = needleBed;
      ToLeftState = new CamFunctionStateItemViewModel(this, SystemFunction, NeedleBed, CarriageDirection.RightToLeft);
      ToRightState = new CamFunctionStateItemViewModel(this, SystemFunction, NeedleBed, CarriageDirection.LeftToRight);
    }

    public CamFunctionItemViewModel ParentViewModel { get; }

    public SysFunction SystemFunction { get; }

    public NeedleBed NeedleBed { get; }

    public CamFunctionStateItemViewModel ToRightState { get; }

    public CamFunctionStateItemViewModel ToLeftState { get; }

    public bool IsCollapsed
    {
      get => isCollapsed;
      set
      {
        if (isCollapsed == value) return;

        isCollapsed = value;
        OnAutoPropertyChanged();
      }
    }

    /// <summary>
    /// True only when both directions are valid on the machine.
    /// </summary>
    public bool IsValidOnMachine => ToLeftState.IsValidOnMachine && ToRightState.IsValidOnMachine;

    public bool? CamFunctionCollectiveState
    {
      // Example: left true and right false give null; both true give true; both false give false.
      get => ToLeftState.IsActive != ToRightState.IsActive ? null : (bool?) (ToLeftState.IsActive && ToRightState.IsActive);
      set
      {
        // On any different value, mixed directions both become active, and equal directions are
        // both inverted.
        if (CamFunctionCollectiveState != value)
        {
          // Both direction assignments happen inside one TransactionUnit scope, which is disposed
          // before the notifications below; each assignment also sends its own change upward.
          using (new TransactionUnit(TransactionId.PatternEditCamFunctionStateViewModel, true))
          {
            if (ToLeftState.IsActive != ToRightState.IsActive)
            {
              ToLeftState.IsActive = true;
              ToRightState.IsActive = true;
            }
            else
            {
              ToLeftState.IsActive = !ToLeftState.IsActive;
              ToRightState.IsActive = !ToRightState.IsActive;
            }
          }


          OnAutoPropertyChanged();
          OnPropertyChanged(() => IsValidOnMachine);
        }
      }
    }

    public CamFunctionStateItemViewModel GetDirectionState(CarriageDirection carriageDirection)
    {
      // RightToLeft maps to ToLeftState and LeftToRight to ToRightState; any other value throws
      // ArgumentOutOfRangeException.
      return carriageDirection switch
      {
        CarriageDirection.RightToLeft => ToLeftState,
        CarriageDirection.LeftToRight => ToRightState,
        _ => throw new ArgumentOutOfRangeException(nameof(carriageDirection), carriageDirection, null)
      };
    }

    internal void OnCamFunctionStateChanged(CamFunctionInfo camFunctionInfo)
    {
      // Adds the bed to this copy, then re-raises the combined state and validity, since one
      // direction has changed.
      camFunctionInfo.NeedleBed = NeedleBed;
      ParentViewModel.OnCamFunctionStateChanged(camFunctionInfo);
      OnPropertyChanged(() => CamFunctionCollectiveState);
      OnPropertyChanged(() => IsValidOnMachine);
    }

    internal void UpdateIsValidOnMachine()
    {
      OnPropertyChanged(() => IsValidOnMachine);
    }
  }
}
