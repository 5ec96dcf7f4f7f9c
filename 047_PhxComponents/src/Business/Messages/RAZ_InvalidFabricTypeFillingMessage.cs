/*
 * Builds a RAZ evidence message saying a filling knitting element has the wrong fabric type. It
 * matches the border variant except for the message kind and text. The element name is stored as
 * the "Module" parameter and as a property, next to the pins involved.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_InvalidFabricTypeFillingMessage : EvidenceMessage
  {
    public RAZ_InvalidFabricTypeFillingMessage(string KnittingElement, Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeFilling, false)
    {
      // The key differs from the property name, and a null KnittingElement throws on ToString.
      AddParameter("Module", KnittingElement.ToString());
      this.KnittingElement = KnittingElement;

      // The position becomes (X, Y, null), with no control kind.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Filling element has wrong fabric type";
    }

    public RAZ_InvalidFabricTypeFillingMessage(string KnittingElement, IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeFilling, false)
    {
      AddParameter("Module", KnittingElement.ToString());
      this.KnittingElement = KnittingElement;

      // Each given tuple is added; when the sequence is null, the pin list is cleared instead.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "Filling element has wrong fabric type";
    }

    public string KnittingElement { get; private set; }
  }
}
