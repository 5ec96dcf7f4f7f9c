using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
  /// <summary>
  /// Message: Cam design error detected by the cam validation (VAL) engine while running process unit: ProcessUnitCheckYarnCarrierTrackAssignment,
  /// with context: TrackAssignment.
  /// </summary>
  /// <summary xml:lang="de">
  /// Komponente: TECHNIC
  /// Nachricht: Der ProcessUnitCheckYarnCarrierTrackAssignment findet eine Plating Color mit einem  Yarn Carrier Color das kein Yarn Carrier Eintrag gibt.
  /// </summary>
  public sealed class CTA_PlatingColorIsContainsYCColorWithMissingTableEntryMessage : EvidenceMessage
  {
    /// <summary>
    /// PlatingColor and YCColor must both be non-null, as ToString is called on each. No context or
    /// selection query is kept, and the single pin is the only back reference.
    /// </summary>
    public CTA_PlatingColorIsContainsYCColorWithMissingTableEntryMessage(string PlatingColor, string YCColor, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_PlatingColorIsContainsYCColorWithMissingTableEntry, true)
    {
      AddParameter("PlatingColor", PlatingColor.ToString()); 
      AddParameter("YCColor", YCColor.ToString()); 
      this.PlatingColor = PlatingColor;
      this.YCColor = YCColor;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      // {0} is the plating colour and {1} the missing YC colour, in the order the parameters are
      // added.
      DevelopmentMessage = @"The Plating Color {0} references YC color {1} which has no entry in the YC Table";
    }

    /// <summary>
    /// A null pinPositions clears the pin list, giving a message with no pins. Otherwise the pins
    /// are added in their given order.
    /// </summary>
    public CTA_PlatingColorIsContainsYCColorWithMissingTableEntryMessage(string PlatingColor, string YCColor, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_PlatingColorIsContainsYCColorWithMissingTableEntry, true)
    {
      AddParameter("PlatingColor", PlatingColor.ToString()); 
      AddParameter("YCColor", YCColor.ToString()); 
      this.PlatingColor = PlatingColor;
      this.YCColor = YCColor;
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
      DevelopmentMessage = @"The Plating Color {0} references YC color {1} which has no entry in the YC Table";
    }

    public string PlatingColor { get; private set; }
    public string YCColor { get; private set; }
  }
}
