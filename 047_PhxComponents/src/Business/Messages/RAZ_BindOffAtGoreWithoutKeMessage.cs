/*
 * Builds a RAZ evidence message for a bind-off at a gore that has no knitting element, holding the
 * pins it concerns. The single-position constructor and the sequence constructor differ only in
 * how they fill the pin list.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_BindOffAtGoreWithoutKeMessage : EvidenceMessage
  {
    public RAZ_BindOffAtGoreWithoutKeMessage(Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffAtGoreWithoutKe, false)
    {
      // The position becomes a tuple with no control kind, so (7, 20) is stored as (7, 20, null).
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Bindoff at gore without knitting element";
    }

    public RAZ_BindOffAtGoreWithoutKeMessage(IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffAtGoreWithoutKe, false)
    {
      // Each tuple is added as given; a null sequence clears the pin list instead.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "Bindoff at gore without knitting element";
    }
  }
}
