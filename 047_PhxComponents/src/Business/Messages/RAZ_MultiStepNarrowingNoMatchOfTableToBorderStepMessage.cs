/*
 * Builds a RAZ evidence message whose text says a border step does not match the fair isle
 * distance table and the distances will be recalculated. It has no parameters and records only the
 * affected pins, from a single position or from a sequence of tuples.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_MultiStepNarrowingNoMatchOfTableToBorderStepMessage : EvidenceMessage
  {
    public RAZ_MultiStepNarrowingNoMatchOfTableToBorderStepMessage(Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingNoMatchOfTableToBorderStep, false)
    {
      // The position is stored as (X, Y, null), with no control kind.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "The border step is not matching to the fair isle distance table. The distances will be recalculated!";
    }

    public RAZ_MultiStepNarrowingNoMatchOfTableToBorderStepMessage(IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingNoMatchOfTableToBorderStep, false)
    {
      // Tuples are added in the order the sequence yields them; null clears the pin list.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "The border step is not matching to the fair isle distance table. The distances will be recalculated!";
    }
  }
}
