/*
 * Builds a RAZ evidence message saying a border knitting element has the wrong fabric type. The
 * element name goes into the "Module" parameter and into a property. The pins come from one
 * position or from a sequence of tuples.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_InvalidFabricTypeAtBorderMessage : EvidenceMessage
  {
    public RAZ_InvalidFabricTypeAtBorderMessage(string KnittingElement, Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeAtBorder, false)
    {
      // The key is "Module" rather than the property name, and a null name throws on ToString.
      AddParameter("Module", KnittingElement.ToString());
      this.KnittingElement = KnittingElement;

      // The position is stored as (X, Y, null); for example, (0, 3) becomes (0, 3, null).
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Border element has wrong fabric type";
    }

    public RAZ_InvalidFabricTypeAtBorderMessage(string KnittingElement, IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeAtBorder, false)
    {
      AddParameter("Module", KnittingElement.ToString());
      this.KnittingElement = KnittingElement;

      // A null sequence adds no pins and clears the list.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "Border element has wrong fabric type";
    }

    public string KnittingElement { get; private set; }
  }
}
