/*
 * Builds the ECA evidence message saying that, in the shown area, the protected stitch-length
 * value from the pattern is kept. It carries no parameters or typed properties. It holds only the
 * development text, a weakly referenced context, selection queries and pins. The three
 * constructors accept one query with an optional pin, a query list with one pin, or a query list
 * with a pin sequence.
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
  public sealed class ECA_ProtectedMLFoundMessage : EvidenceMessage
  {
    public ECA_ProtectedMLFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
      : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound, true)
    {
      // The pin is optional only in this overload. When present, its ControlDataKind slot stays
      // null.
      if (pinPosition != null)
      {
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }
      this.DevelopmentMessage = "Im angezeigten Bereich wird der geschützte Maschenlängenwert aus dem Muster beibehalten!";
      this.Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public ECA_ProtectedMLFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound, true)
    {
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      this.DevelopmentMessage = "Im angezeigten Bereich wird der geschützte Maschenlängenwert aus dem Muster beibehalten!";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pin tuples are taken as given, including their ControlDataKind. A null sequence clears the
    /// pin list after the queries have been added.
    /// </summary>
    public ECA_ProtectedMLFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions)
      : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound, true)
    {
      this.DevelopmentMessage = "Im angezeigten Bereich wird der geschützte Maschenlängenwert aus dem Muster beibehalten!";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

      pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();
    }
  }
}
