/*
 * Builds the evidence message for a multisystem color with no content, keeping its name as a
 * property and as the single {0} parameter of the template. It refers back only through pins,
 * given either as one position or as a list of pins.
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
  /// Nachricht: Der ProcessUnitCheckYarnCarrierTrackAssignment findet eine leere Multisystem Color.
  /// </summary>
  public sealed class CTA_MultisystemColorIsEmptyMessage : EvidenceMessage
  {
    public CTA_MultisystemColorIsEmptyMessage(string MultisystemColor, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MultisystemColorIsEmpty, true)
    {
      // A null MultisystemColor throws NullReferenceException here, before any pin is recorded.
      AddParameter("MultisystemColor", MultisystemColor.ToString()); 
      this.MultisystemColor = MultisystemColor;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"The Multisystem Color {0} is empty";
    }

    public CTA_MultisystemColorIsEmptyMessage(string MultisystemColor, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MultisystemColorIsEmpty, true)
    {
      AddParameter("MultisystemColor", MultisystemColor.ToString()); 
      this.MultisystemColor = MultisystemColor;
      // A null list clears PinPositions, so the message carries no pins; a non-null list is copied
      // tuple by tuple.
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
      DevelopmentMessage = @"The Multisystem Color {0} is empty";
    }

    public string MultisystemColor { get; private set; }
  }
}
