/*
 * Builds a RAZ evidence message saying the linking stitch length settings are not valid. It
 * carries no parameters, only the pins concerned, given as one position or as a sequence of
 * tuples.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_WrongLinkingSpecificationMessage : EvidenceMessage
  {
    public RAZ_WrongLinkingSpecificationMessage(Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WrongLinkingSpecification, false)
    {
      // X and Y fill the first two slots and the control kind is null, so (1, 5) is stored as (1,
      // 5, null).
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "The specifications for linking stitch length are not valid";
    }

    public RAZ_WrongLinkingSpecificationMessage(IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WrongLinkingSpecification, false)
    {
      // Each tuple is added as given; a null sequence clears the pin list.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "The specifications for linking stitch length are not valid";
    }
  }
}
