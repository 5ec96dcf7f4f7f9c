/*
 * Builds the evidence message for a yarn carrier that runs through an area outside the form,
 * storing the carrier name and row as properties and as named string parameters for the template.
 * As in the collision messages, each constructor attaches selection-query back-references and a
 * weakly held context, and differs from the others only in how pins are given: one optional pin,
 * one required pin, or a list of pins with their own ControlDataKind.
 */
using System;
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
  /// Nachricht: Der ProcessUnitCheckYarnCarrierTrackAssignment meldet, dass ein Fadenführer außerhalb der zulässgen Strickbreite fährt.
  /// </summary>
  public sealed class CTA_MovingOverOutsideFormAreaMessage : EvidenceMessage
  {
    /// <summary>
    /// A pinPosition without a value skips the pin entirely; the selection query is added in every
    /// case.
    /// </summary>
    public CTA_MovingOverOutsideFormAreaMessage(string YarnCarrierName, int Row, object context, string selectionQuery, Position<uint> ?pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MovingOverOutsideFormArea, true)
    {
      // YarnCarrierName fills {0} and Row fills {1}, in the same order as these calls; a row of 12
      // becomes the parameter "12".
      AddParameter("YarnCarrierName", YarnCarrierName.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YarnCarrierName = YarnCarrierName;
      this.Row = Row;
      if (pinPosition != null)
        BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      DevelopmentMessage = @"Yarn Carrier {0} passes an outside form Area in Row {1}";
      // Wrapping the context in a WeakReference keeps it collectible, so readers must check
      // TryGetTarget before using it.
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Exactly one pin is always added here, with ControlDataKind left null, since the position
    /// cannot be absent.
    /// </summary>
    public CTA_MovingOverOutsideFormAreaMessage(string YarnCarrierName, int Row, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MovingOverOutsideFormArea, true)
    {
      AddParameter("YarnCarrierName", YarnCarrierName.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YarnCarrierName = YarnCarrierName;
      this.Row = Row;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"Yarn Carrier {0} passes an outside form Area in Row {1}";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CTA_MovingOverOutsideFormAreaMessage(string YarnCarrierName, int Row, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MovingOverOutsideFormArea, true)
    {
      AddParameter("YarnCarrierName", YarnCarrierName.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YarnCarrierName = YarnCarrierName;
      this.Row = Row;
      DevelopmentMessage = @"Yarn Carrier {0} passes an outside form Area in Row {1}";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      // With a null sequence the pin list is cleared instead of throwing, so no pins remain;
      // otherwise each tuple is appended unchanged.
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// Both values are set once in the constructor and cannot change afterwards; Row stays an int
    /// here, unlike its string parameter.
    /// </summary>
    public string YarnCarrierName { get; private set; }
    public int Row { get; private set; }
  }
}
