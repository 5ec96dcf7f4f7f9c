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
  /// Nachricht: Der ProcessUnitCheckYarnCarrierTrackAssignment findet eine leere Plating Color.
  /// </summary>
  public sealed class CTA_PlatingColorIsEmptyMessage : EvidenceMessage
  {
    /// <summary>
    /// PlatingColor must not be null, because ToString is called on it. Unlike the collision
    /// messages, no context or selection query is kept, so the pin is the only link back to the
    /// pattern.
    /// </summary>
    public CTA_PlatingColorIsEmptyMessage(string PlatingColor, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_PlatingColorIsEmpty, true)
    {
      AddParameter("PlatingColor", PlatingColor.ToString()); 
      this.PlatingColor = PlatingColor;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"The Plating Color {0} is empty";
    }

    /// <summary>
    /// A null pinPositions clears the pin list, so the message points nowhere. Otherwise all given
    /// pins are added in order.
    /// </summary>
    public CTA_PlatingColorIsEmptyMessage(string PlatingColor, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_PlatingColorIsEmpty, true)
    {
      AddParameter("PlatingColor", PlatingColor.ToString()); 
      this.PlatingColor = PlatingColor;
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
      DevelopmentMessage = @"The Plating Color {0} is empty";
    }

    public string PlatingColor { get; private set; }
  }
}
