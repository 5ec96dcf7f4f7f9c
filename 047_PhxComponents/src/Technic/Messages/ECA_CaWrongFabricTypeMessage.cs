/*
 * Builds the ECA evidence message for a colour arrangement that does not match the current pattern
 * kind, keyed by the arrangement name. Each of the three constructors stores the name as a
 * parameter and as a property. Each also keeps the caller's context only through a WeakReference,
 * so the message does not keep that object alive, and adds state-selection queries and pin
 * back-references. The constructors differ in the shape of their input: one query with an optional
 * pin, a query list with one pin, or a query list with a pin sequence.
 */
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
  public sealed class ECA_CaWrongFabricTypeMessage : EvidenceMessage
  {
    public ECA_CaWrongFabricTypeMessage(string CaName, object context, string selectionQuery, Position<UInt32>? pinPosition)
      : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_CaWrongFabricType, true)
    {
      this.AddParameter("CaName", CaName.ToString());
      this.CaName = CaName;
      // A null position means no pin is recorded for this message. The single selection query is
      // still added below.
      if (pinPosition != null)
      {
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }
      this.DevelopmentMessage = "Color Arrangement '{0}' entspricht nicht der aktuellen Musterart!";
      this.Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public ECA_CaWrongFabricTypeMessage(string CaName, object context, IEnumerable<string> selectionQueryList, Position<UInt32> pinPosition)
      : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_CaWrongFabricType, true)
    {
      this.AddParameter("CaName", CaName.ToString());
      this.CaName = CaName;
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      this.DevelopmentMessage = "Color Arrangement '{0}' entspricht nicht der aktuellen Musterart!";
      this.Context = new WeakReference<object>(context);

      // Each query is appended in the order the list yields them.
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public ECA_CaWrongFabricTypeMessage(string CaName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
      : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_CaWrongFabricType, true)
    {
      this.AddParameter("CaName", CaName.ToString());
      this.CaName = CaName;
      this.DevelopmentMessage = "Color Arrangement '{0}' entspricht nicht der aktuellen Musterart!";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

      pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      // This runs only for a null pin sequence. The message then has no pins, even though its
      // queries were added.
      if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();
    }

    public string CaName { get; private set; }
  }
}
