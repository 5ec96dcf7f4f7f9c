/*
 * Builds a RAZ evidence message whose text says short width and step exceed the knit width and the
 * reduced edge was moved to the form boundary. It has no parameters. It only records where this
 * happened, from one position or from a sequence of tuples.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_NarrowPositionCorrectedMessage : EvidenceMessage
  {
    public RAZ_NarrowPositionCorrectedMessage(Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowPositionCorrected, false)
    {
      // Position (10, 40) is stored as (10, 40, null); no control kind is attached.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Short width and step exceed the available knit width! The marked reduced edge has been adjusted to the form boundary.";
    }

    public RAZ_NarrowPositionCorrectedMessage(IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowPositionCorrected, false)
    {
      // A null sequence is not iterated; the pin list is cleared.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "Short width and step exceed the available knit width! The marked reduced edge has been adjusted to the form boundary.";
    }
  }
}
