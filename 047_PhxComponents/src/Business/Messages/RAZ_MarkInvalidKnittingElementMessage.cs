/*
 * Builds a RAZ evidence message saying a knitting element is invalid for a shape mark. The mark
 * and the element each become a named parameter and a read-only property. Pins come from a single
 * position or a tuple sequence, and both constructors set the same text.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_MarkInvalidKnittingElementMessage : EvidenceMessage
  {
    public RAZ_MarkInvalidKnittingElementMessage(string ShapeMark, string KnittingElement, Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkInvalidKnittingElement, false)
    {
      // ShapeMark is added first, under its own name, and the element second, under "Module". Both
      // strings must be non-null because ToString is called on them.
      AddParameter(nameof(ShapeMark), ShapeMark.ToString());
      AddParameter("Module", KnittingElement.ToString());
      this.ShapeMark = ShapeMark;
      this.KnittingElement = KnittingElement;

      // The position is stored as (X, Y, null).
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      // The text names the element with {1} and the mark with {0}, the reverse of its reading
      // order but the same as the order the parameters are added.
      DevelopmentMessage = "Invalid knitting element for mark: Element {1}, ShapeMark {0}";
    }

    public RAZ_MarkInvalidKnittingElementMessage(string ShapeMark, string KnittingElement, IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkInvalidKnittingElement, false)
    {
      AddParameter(nameof(ShapeMark), ShapeMark.ToString());
      AddParameter("Module", KnittingElement.ToString());
      this.ShapeMark = ShapeMark;
      this.KnittingElement = KnittingElement;

      // A null sequence is not iterated; the pin list is cleared.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "Invalid knitting element for mark: Element {1}, ShapeMark {0}";
    }

    public string ShapeMark { get; private set; }
    public string KnittingElement { get; private set; }
  }
}
