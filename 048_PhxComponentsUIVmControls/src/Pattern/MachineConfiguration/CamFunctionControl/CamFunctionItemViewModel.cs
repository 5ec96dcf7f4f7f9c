/*
 * Represents one system function within a knitting system and owns its front and rear
 * CamFunctionStateViewModel, both created in the constructor. Changes arrive from those children,
 * get the function added, and go on to the parent SystemItemViewModel. GetCamFunctionState picks
 * the child for a needle bed.
 */
using Phx.Components.Data.PatternData.Machine;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl
{
  public class CamFunctionItemViewModel : BindingBase
  {
    public CamFunctionItemViewModel(SystemItemViewModel parentViewModel, CamFunctionDefaultItemViewModel systemFunctionDefaultItemViewModel, SysFunction systemFunction)
    {
      ParentViewModel = parentViewModel;
      SystemFunctionDefaultItemViewModel = systemFunctionDefaultItemViewModel;
      SystemFunction = systemFunction;
      FrontState = new CamFunctionStateViewModel(this, systemFunction, NeedleBed.Front);
      RearState = new CamFunctionStateViewModel(this, systemFunction, NeedleBed.Rear);
    }
    
    public CamFunctionDefaultItemViewModel SystemFunctionDefaultItemViewModel { get; }
    public SystemItemViewModel ParentViewModel { get; }

    public SysFunction SystemFunction { get; }
    
    internal void OnCamFunctionStateChanged(CamFunctionInfo camFunctionInfo)
    {
      // The struct arrives as a copy, so this assignment changes only what is passed up, not the
      // child's value.
      camFunctionInfo.SysFunction = SystemFunction;
      ParentViewModel.OnCamFunctionStateChanged(camFunctionInfo);
    }

    public CamFunctionStateViewModel FrontState { get; }

    public CamFunctionStateViewModel RearState { get; }

    public CamFunctionStateViewModel GetCamFunctionState(NeedleBed needleBed)
    {
      // Any needle bed other than Front or Rear throws ArgumentOutOfRangeException.
      return needleBed switch
      {
        NeedleBed.Front => FrontState,
        NeedleBed.Rear => RearState,
        _ => throw new ArgumentOutOfRangeException(nameof(needleBed), needleBed, null)
      };
    }
  }
}
