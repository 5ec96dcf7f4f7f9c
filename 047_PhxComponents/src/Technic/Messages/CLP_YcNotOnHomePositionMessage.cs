using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
  /// <summary>
  /// Message: Cam design error detected by the cam validation (VAL) engine while running process unit: ProcessUnitClamp,
  /// with context: TrackAssignment.
  /// </summary>
  /// <summary xml:lang="de">
  /// Komponente: TECHNIC
  /// Nachricht: Der ProcessUnitClamp erkennt, dass ein Yarn Carrier auf der falsche Seite des home positions endet.
  /// </summary>
  public sealed class CLP_YcNotOnHomePositionMessage : EvidenceMessage
  {
    /// <summary>
    /// YarnCarrier must not be null, because ToString is called on it. No context or selection
    /// query is kept, so the single pin is the only link back to the pattern.
    /// </summary>
    public CLP_YcNotOnHomePositionMessage(string YarnCarrier, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcNotOnHomePosition, true)
    {
      AddParameter("YarnCarrier", YarnCarrier.ToString()); 
      this.YarnCarrier = YarnCarrier;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"Yarn carrier {0} ends on the opposite side of his home position.";
    }

    /// <summary>
    /// A null pinPositions clears the pin list, leaving no pins. A non-null sequence is added in
    /// order, each with its ControlDataKind.
    /// </summary>
    public CLP_YcNotOnHomePositionMessage(string YarnCarrier, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcNotOnHomePosition, true)
    {
      AddParameter("YarnCarrier", YarnCarrier.ToString()); 
      this.YarnCarrier = YarnCarrier;
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
      DevelopmentMessage = @"Yarn carrier {0} ends on the opposite side of his home position.";
    }

    public string YarnCarrier { get; private set; }
  }
}
