/*
 * Adds an optional requested system and direction to a row's presser foot input.
 */
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
  public struct PresserFootRowInformation
  {
    public PresserFootInputRowData presserFootInputDataOfTechnicRow;
    public KnittingSystem? RequestedSystem;
    public CarriageDirection? RequestedDirection;

    public void Init()
    {
      RequestedSystem = new KnittingSystem?();
      RequestedDirection = new CarriageDirection?();
      // Called on the field directly, so the nested struct resets in place rather than on a copy.
      presserFootInputDataOfTechnicRow.Init();
    }
  }
}
