/*
 * Builds a RAZ evidence message saying the start of the base shape's steppings is invalid, with
 * the pin positions it points to. One constructor takes a single position and the other takes a
 * sequence of position tuples. Both set the same kind and development text.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_BaseSteppingInvalidMessage : EvidenceMessage
  {
    public RAZ_BaseSteppingInvalidMessage(Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BaseSteppingInvalid, false)
    {
      // X fills colorPosition and Y fills courseNumber, and no control kind is recorded, so
      // position (4, 9) is stored as (4, 9, null).
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "start of steppings for base shape is invalid";
    }

    public RAZ_BaseSteppingInvalidMessage(IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BaseSteppingInvalid, false)
    {
      // A null sequence is never iterated; the pin list is cleared instead.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "start of steppings for base shape is invalid";
    }
  }
}
