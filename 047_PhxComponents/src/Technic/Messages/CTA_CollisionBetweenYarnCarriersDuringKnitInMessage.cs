/*
 * Builds the evidence message for two yarn carriers colliding during knit-in, keeping both carrier
 * names and the row as typed read-only properties and as named string parameters that fill the
 * DevelopmentMessage template. The three constructors differ only in how back-references arrive:
 * one selection query with an optional pin, a list of queries with exactly one pin, or a list of
 * queries with any number of pins that can each carry a ControlDataKind. Every constructor also
 * holds the caller's context only through a weak reference.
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
  /// Nachricht: Der ProcessUnitCheckYarnCarrierTrackAssignment erkennt einen Kollision beim Strick Einlauf.
  /// </summary>
  public sealed class CTA_CollisionBetweenYarnCarriersDuringKnitInMessage : EvidenceMessage
  {
    /// <summary>
    /// Because the pin is a Position&lt;uint&gt;?, it is optional; without a value the message has
    /// no pin back-reference, but the single selection query is still recorded.
    /// </summary>
    public CTA_CollisionBetweenYarnCarriersDuringKnitInMessage(string YC1, string YC2, int Row, object context, string selectionQuery, Position<uint> ?pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriersDuringKnitIn, true)
    {
      // Parameters go in as YC1, YC2, Row, matching placeholders {0}, {1}, {2}; for example Row 3
      // is stored here as the string "3" while the Row property keeps the int 3. A null YC1 or YC2
      // throws NullReferenceException at ToString.
      AddParameter("YC1", YC1.ToString()); 
      AddParameter("YC2", YC2.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YC1 = YC1;
      this.YC2 = YC2;
      this.Row = Row;
      if (pinPosition != null)
        BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      DevelopmentMessage = @"The Yarn Carrier {0} colides with {1} during the Knit in in Row {2}";
      // A WeakReference lets the context be garbage-collected while the message lives; after that,
      // TryGetTarget returns false.
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The pin is a plain Position&lt;uint&gt; here, so exactly one pin is always added, with a
    /// null ControlDataKind.
    /// </summary>
    public CTA_CollisionBetweenYarnCarriersDuringKnitInMessage(string YC1, string YC2, int Row, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriersDuringKnitIn, true)
    {
      AddParameter("YC1", YC1.ToString()); 
      AddParameter("YC2", YC2.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YC1 = YC1;
      this.YC2 = YC2;
      this.Row = Row;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = @"The Yarn Carrier {0} colides with {1} during the Knit in in Row {2}";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CTA_CollisionBetweenYarnCarriersDuringKnitInMessage(string YC1, string YC2, int Row, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
      : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriersDuringKnitIn, true)
    {
      AddParameter("YC1", YC1.ToString()); 
      AddParameter("YC2", YC2.ToString()); 
      AddParameter("Row", Row.ToString()); 
      this.YC1 = YC1;
      this.YC2 = YC2;
      this.Row = Row;
      DevelopmentMessage = @"The Yarn Carrier {0} colides with {1} during the Knit in in Row {2}";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      // A null pin sequence empties PinPositions rather than failing, leaving the message without
      // pins; otherwise each tuple is appended as given, keeping its own ControlDataKind.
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
