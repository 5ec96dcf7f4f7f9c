/*
 * Builds a RAZ evidence message saying a bind-off knitting element lacks a region. The element and
 * region names are stored twice: as named parameters for the message text and as typed properties
 * for callers. Both constructors take the same two names and differ only in how pin positions
 * arrive.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_BindOffMissingRegionOfKnittingElementMessage : EvidenceMessage
  {
    public RAZ_BindOffMissingRegionOfKnittingElementMessage(string KnittingElement, string Region, Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffMissingRegionOfKnittingElement, false)
    {
      // The element goes in under the key "Module", not its property name, so anything that looks
      // it up must use that key. ToString on a null string throws, so both names must be non-null.
      AddParameter("Module", KnittingElement.ToString());
      AddParameter(nameof(Region), Region.ToString());
      this.KnittingElement = KnittingElement;
      this.Region = Region;

      // The single position becomes (X, Y, null), with no control kind.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      // In this text {0} stands for the element and {1} for the region, which is the order the
      // parameters are added above.
      DevelopmentMessage = "bind off knitting element {0} has a missing region {1}";
    }

    public RAZ_BindOffMissingRegionOfKnittingElementMessage(string KnittingElement, string Region, IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffMissingRegionOfKnittingElement, false)
    {
      AddParameter("Module", KnittingElement.ToString());
      AddParameter(nameof(Region), Region.ToString());
      this.KnittingElement = KnittingElement;
      this.Region = Region;

      // A null sequence adds no pins and clears the list.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "bind off knitting element {0} has a missing region {1}";
    }

    /// <summary>
    /// These two properties repeat the constructor arguments and can only be set inside the class.
    /// </summary>
    public string KnittingElement { get; private set; }
    public string Region { get; private set; }
  }
}
