/*
 * Reports, as a KIO evidence message with false as its last base argument, that a selected module
 * could not be fully inserted because no matching needle assignment was found. Three constructors
 * cover one selection query with an optional pin, several queries with one pin, and several
 * queries with a sequence of pins. Each one stores the context only through a weak reference and
 * fills the inherited pin and state-selection back-reference lists.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;
namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_IncompleteMatchWarningMessage : EvidenceMessage
    {
        public KIO_IncompleteMatchWarningMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_IncompleteMatchWarning, false)
        {
            // A null position adds no pin, so the message then points only at the selection query.
            if (pinPosition.HasValue)
            {
                // The position becomes the shared pin tuple with no control flag. For X=5, Y=12
                // the entry is (5, 12, null), with X widened to uint?.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Das ausgewählte Modul konnte nicht vollständig eingesetzt werden! Keine passende Nadelbelegung gefunden";
            // Through the weak reference the context can still be collected while the message
            // lives, so readers must check whether the target is still there.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KIO_IncompleteMatchWarningMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_IncompleteMatchWarning, false)
        {
            // This position is not nullable, so this constructor always adds exactly one pin.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Das ausgewählte Modul konnte nicht vollständig eingesetzt werden! Keine passende Nadelbelegung gefunden";
            this.Context = new WeakReference<object>(context);
            // Each query is added in enumeration order to the same list that the single-query
            // constructor fills.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KIO_IncompleteMatchWarningMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_IncompleteMatchWarning, false)
        {
            this.DevelopmentMessage = "Das ausgewählte Modul konnte nicht vollständig eingesetzt werden! Keine passende Nadelbelegung gefunden";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // The tuples are taken as given, control flags included. A null sequence clears the
            // pin list instead of failing.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
