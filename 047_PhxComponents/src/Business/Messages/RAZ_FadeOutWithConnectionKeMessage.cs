/*
 * Builds a RAZ evidence message saying a fade-out with a knitting element that has connection
 * points is not allowed. It keeps the element name both as the "Module" parameter and as a
 * property, and it records the pins involved, either one position or a sequence of tuples.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_FadeOutWithConnectionKeMessage : EvidenceMessage
  {
    public RAZ_FadeOutWithConnectionKeMessage(string KnittingElement, Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_FadeOutWithConnectionKe, false)
    {
      // Calling ToString on a null KnittingElement throws here, before any pin is added.
      AddParameter("Module", KnittingElement.ToString());
      this.KnittingElement = KnittingElement;

      // Position (2, 15) is stored as (2, 15, null); no control kind is attached.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Fadeout with knitting element {0} with connection points is not allowed";
    }

    public RAZ_FadeOutWithConnectionKeMessage(string KnittingElement, IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_FadeOutWithConnectionKe, false)
    {
      AddParameter("Module", KnittingElement.ToString());
      this.KnittingElement = KnittingElement;

      // Tuples are added one by one in sequence order; a null sequence clears the pin list.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "Fadeout with knitting element {0} with connection points is not allowed";
    }

    public string KnittingElement { get; private set; }
  }
}
