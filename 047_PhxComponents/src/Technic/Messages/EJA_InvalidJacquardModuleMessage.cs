/*
 * Builds the EJA evidence message reporting that jacquards with an invalid knitting element were
 * deleted, tagged with a row number. All three constructors follow one pattern: record RowNumber
 * as a parameter and a property, set the English development text, wrap the context in a
 * WeakReference, add the selection queries, and attach pins. Only the pin handling differs: an
 * optional single position, a required single position, or a caller-supplied tuple sequence.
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
  public sealed class EJA_InvalidJacquardModuleMessage : EvidenceMessage
  {
    public EJA_InvalidJacquardModuleMessage(int RowNumber, object context, string selectionQuery, Position<UInt32>? pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_InvalidJacquardModule, false)
    {
      this.AddParameter("RowNumber", RowNumber.ToString());
      this.RowNumber = RowNumber;
      if (pinPosition != null)
      {
        // The third tuple slot is the ControlDataKind, left null because a plain position carries
        // none.
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,  null));
      }
      this.DevelopmentMessage = "Jacquards with invalid Jacquard Knitting Element deleted.";
      this.Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public EJA_InvalidJacquardModuleMessage(int RowNumber, object context, IEnumerable<string> selectionQueryList, Position<UInt32> pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_InvalidJacquardModule, false)
    {
      this.AddParameter("RowNumber", RowNumber.ToString());
      this.RowNumber = RowNumber;
      // This overload has no null check, so a pin is always recorded.
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      this.DevelopmentMessage = "Jacquards with invalid Jacquard Knitting Element deleted.";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public EJA_InvalidJacquardModuleMessage(int RowNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_InvalidJacquardModule, false)
    {
      this.AddParameter("RowNumber", RowNumber.ToString());
      this.RowNumber = RowNumber;
      this.DevelopmentMessage = "Jacquards with invalid Jacquard Knitting Element deleted.";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

      pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      // Clearing happens only for null. An empty sequence adds nothing and leaves the list as it
      // was.
      if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();
    }

    public int RowNumber { get; private set; }
  }
}
