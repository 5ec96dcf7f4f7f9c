/*
 * Builds the evidence message for a multisystem color that names a yarn carrier color with no
 * entry in the carrier table. Both color names are kept as read-only properties and as string
 * parameters for the template. Unlike the collision messages, it links back only through pins,
 * with no context object or selection queries, using either one pin or a list of pins.
 */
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
  /// Nachricht: Der ProcessUnitCheckYarnCarrierTrackAssignment findet eine MultisystemColor mit einem  Yarn Carrier Color das kein Yarn Carrier Eintrag gibt.
  /// </summary>
  public sealed class CTA_MultisystemColorIsContainsYCColorWithMissingTableEntryMessage : EvidenceMessage
  {
    /// <summary>
    /// The single pin is always added with a null ControlDataKind.
    /// </summary>
    public CTA_MultisystemColorIsContainsYCColorWithMissingTableEntryMessage(string MultisystemColor, string YCColor, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MultisystemColorIsContainsYCColorWithMissingTableEntry, true)
    {
      // MultisystemColor fills {0} and YCColor fills {1}, in call order; a null argument throws
      // NullReferenceException at ToString.
      AddParameter("MultisystemColor", MultisystemColor.ToString()); 
      AddParameter("YCColor", YCColor.ToString()); 
      this.MultisystemColor = MultisystemColor;
      this.YCColor = YCColor;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"The Multisystem Color {0} references YC color {1} which has no entry in the YC Table";
    }

    public CTA_MultisystemColorIsContainsYCColorWithMissingTableEntryMessage(string MultisystemColor, string YCColor, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MultisystemColorIsContainsYCColorWithMissingTableEntry, true)
    {
      AddParameter("MultisystemColor", MultisystemColor.ToString()); 
      AddParameter("YCColor", YCColor.ToString()); 
      this.MultisystemColor = MultisystemColor;
      this.YCColor = YCColor;
      // A null list clears PinPositions and leaves the message pinless; otherwise every tuple is
      // appended with its own ControlDataKind.
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
      DevelopmentMessage = @"The Multisystem Color {0} references YC color {1} which has no entry in the YC Table";
    }

    /// <summary>
    /// Both names are fixed at construction through the private setters.
    /// </summary>
    public string MultisystemColor { get; private set; }
    public string YCColor { get; private set; }
  }
}
