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
  /// Nachricht: Der ProcessUnitClamp erkennt, dass ein Yarn Carrier keine Strickschleife im Start eingelaufen hat.
  /// </summary>
  public sealed class CLP_YarnCarrierNotKnittedInBeforeStartMessage : EvidenceMessage
  {
    /// <summary>
    /// Unlike the other clamp messages, this one passes an extra true to the base constructor.
    /// YarnCarrier must not be null, since ToString is called on it.
    /// </summary>
    public CLP_YarnCarrierNotKnittedInBeforeStartMessage(string YarnCarrier, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YarnCarrierNotKnittedInBeforeStart, true)
    {
      AddParameter("YarnCarrier", YarnCarrier.ToString()); 
      this.YarnCarrier = YarnCarrier;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"Yarn carrier {0} was not knitted in before start.";
    }

    /// <summary>
    /// Passes the same extra true as the single-pin overload. A null pinPositions clears the pin
    /// list rather than adding to it.
    /// </summary>
    public CLP_YarnCarrierNotKnittedInBeforeStartMessage(string YarnCarrier, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YarnCarrierNotKnittedInBeforeStart, true)
    {
      AddParameter("YarnCarrier", YarnCarrier.ToString()); 
      this.YarnCarrier = YarnCarrier;
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
      DevelopmentMessage = @"Yarn carrier {0} was not knitted in before start.";
    }

    public string YarnCarrier { get; private set; }
  }
}
