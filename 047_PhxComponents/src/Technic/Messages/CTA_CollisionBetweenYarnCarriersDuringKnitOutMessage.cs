/*
 * Builds the evidence message for two yarn carriers colliding during knit-out, holding the two
 * carrier names and the row as typed properties and as string parameters for the template text.
 * Construction follows one fixed sequence: parameters, properties, pins, text, weak context, then
 * selection queries, with the last overload moving the pin step to the end. The overloads vary
 * only in whether there is one optional pin, one required pin, or a list of pins with a
 * ControlDataKind each, and in whether one or many selection queries are linked.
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
  /// Nachricht: Der ProcessUnitCheckYarnCarrierTrackAssignment erkennt einen Kollision beim Strick auslauf.
  /// </summary>
  public sealed class CTA_CollisionBetweenYarnCarriersDuringKnitOutMessage : EvidenceMessage
  {
    /// <summary>
    /// When pinPosition has no value, no pin is added at all, so the message points back only
    /// through its selection query.
    /// </summary>
    public CTA_CollisionBetweenYarnCarriersDuringKnitOutMessage(string YC1, string YC2, int Row, object context, string selectionQuery, Position<uint> ?pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriersDuringKnitOut, true)
    {
      // The order YC1, YC2, Row follows the {0}, {1}, {2} slots of DevelopmentMessage; a carrier
      // pair "A" and "B" in row 5 yields parameters "A", "B" and "5".
      AddParameter("YC1", YC1.ToString()); 
      AddParameter("YC2", YC2.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YC1 = YC1;
      this.YC2 = YC2;
      this.Row = Row;
      if (pinPosition != null)
        BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      DevelopmentMessage = @"The Yarn Carrier {0} colides with {1}  during Knit out in Row {2}";
      // Only a weak reference to the context is kept, so the message never extends the context's
      // lifetime.
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CTA_CollisionBetweenYarnCarriersDuringKnitOutMessage(string YC1, string YC2, int Row, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriersDuringKnitOut, true)
    {
      AddParameter("YC1", YC1.ToString()); 
      AddParameter("YC2", YC2.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YC1 = YC1;
      this.YC2 = YC2;
      this.Row = Row;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"The Yarn Carrier {0} colides with {1}  during Knit out in Row {2}";
      Context = new WeakReference<object>(context);
      // Every query in the list is added in sequence order, so two collisions checked against
      // several state selections keep all of them as back-references.
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CTA_CollisionBetweenYarnCarriersDuringKnitOutMessage(string YC1, string YC2, int Row, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriersDuringKnitOut, true)
    {
      AddParameter("YC1", YC1.ToString()); 
      AddParameter("YC2", YC2.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YC1 = YC1;
      this.YC2 = YC2;
      this.Row = Row;
      DevelopmentMessage = @"The Yarn Carrier {0} colides with {1}  during Knit out in Row {2}";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      // A null list clears PinPositions, so the message ends up with no pins; a non-null list is
      // copied tuple by tuple, ControlDataKind included.
      if (pinPositions != null)
        pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      else
        BackReferencePins.PinPositions.Clear();
    }

    public string YC1 { get; private set; }
    public string YC2 { get; private set; }
    public int Row { get; private set; }
  }
}
