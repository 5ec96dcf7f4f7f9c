/*
 * Builds a RAZ evidence message whose text says the fair isle jag for a multi-step narrowing could
 * not be calculated and a default will be used. It carries no parameters, only the pins concerned,
 * given either as one position or as a tuple sequence.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_MultiStepNarrowingJagDataInconsistentMessage : EvidenceMessage
  {
    public RAZ_MultiStepNarrowingJagDataInconsistentMessage(Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingJagDataInconsistent, false)
    {
      // X and Y fill the first two tuple slots and the control kind stays null, so (6, 11) becomes
      // (6, 11, null).
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "The fair isle jag could not be calculated. The default calculation will be applied.";
    }

    public RAZ_MultiStepNarrowingJagDataInconsistentMessage(IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingJagDataInconsistent, false)
    {
      // A null sequence clears the pin list instead of adding to it.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "The fair isle jag could not be calculated. The default calculation will be applied.";
    }
  }
}
