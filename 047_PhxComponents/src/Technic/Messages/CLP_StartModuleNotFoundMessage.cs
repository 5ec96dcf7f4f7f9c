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
  /// Nachricht: Der ProcessUnitClamp erkennt, dass kein Transporter im Start zur Verfügung stand.
  /// </summary>
  public sealed class CLP_StartModuleNotFoundMessage : EvidenceMessage
  {
    /// <summary>
    /// This message takes no parameters, so its DevelopmentMessage has no placeholders. The single
    /// pin is the only back reference.
    /// </summary>
    public CLP_StartModuleNotFoundMessage(Position<uint> pinPosition)
      : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_StartModuleNotFound, true)
    {
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"Start module not found. Cut and Clamp was not executed.";
    }

    /// <summary>
    /// A null pinPositions clears the pin list and leaves the message with no pins. Otherwise the
    /// pins are added in order.
    /// </summary>
    public CLP_StartModuleNotFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_StartModuleNotFound, true)
    {
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
      DevelopmentMessage = @"Start module not found. Cut and Clamp was not executed.";
    }
  }
}
