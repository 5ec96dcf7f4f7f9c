/*
 * Builds a RAZ evidence message saying a pattern element with a given identifier cannot be found.
 * The identifier is kept as the text parameter "Id" and as a Guid property. The pins come from one
 * position or from a tuple sequence.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_PeMissingMessage : EvidenceMessage
  {
    public RAZ_PeMissingMessage(System.Guid Id, Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_PeMissing, false)
    {
      // Guid.ToString uses the hyphenated 32-digit form, and that text fills {0} in the message.
      AddParameter(nameof(Id), Id.ToString());
      this.Id = Id;

      // The position becomes (X, Y, null).
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Pattern element {0} cannot be found";
    }

    public RAZ_PeMissingMessage(System.Guid Id, IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_PeMissing, false)
    {
      AddParameter(nameof(Id), Id.ToString());
      this.Id = Id;

      // A null sequence clears the pin list instead of adding to it.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "Pattern element {0} cannot be found";
    }

    public System.Guid Id { get; private set; }
  }
}
