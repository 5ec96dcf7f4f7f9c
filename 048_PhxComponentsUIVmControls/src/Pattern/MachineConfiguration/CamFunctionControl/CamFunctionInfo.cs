/*
 * Mutable value describing one cam function change; the state item sets direction and IsActive,
 * and each parent level adds its own field before passing it on.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl
{
  public struct CamFunctionInfo
  {
    public KnittingSystem KnittingSystem { get; set; }
    public SysFunction SysFunction { get; set; }
    public NeedleBed NeedleBed { get; set; }
    public CarriageDirection CarriageDirection { get; set; }
    public bool IsActive { get; set; }
  }
}
