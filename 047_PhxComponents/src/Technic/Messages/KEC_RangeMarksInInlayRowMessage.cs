/*
 * Builds the evidence message for range marks found in an inlay row. The development text reports
 * cast-off with a weft indication in the control column and warns that knittability is not
 * guaranteed. Unlike the other message classes in these files, every constructor passes false as
 * the third base argument. Otherwise the three constructors match the others: fixed text, a weakly
 * held context, and selection queries plus pin positions given as one optional pin, one required
 * pin or ready tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_RangeMarksInInlayRowMessage : EvidenceMessage
    {
        public KEC_RangeMarksInInlayRowMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksInInlayRow, false)
        {
            // A null position skips the pin. X 6, Y 40 becomes (6, 40, null).
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Abketteln mit Schussangabe in Steuerspalte gefunden. Strickbarkeit nicht gewährleistet";
            // The weak reference lets the context be collected while this message still exists.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KEC_RangeMarksInInlayRowMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksInInlayRow, false)
        {
            // The pin here is required, so exactly one entry is always added before the queries.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Abketteln mit Schussangabe in Steuerspalte gefunden. Strickbarkeit nicht gewährleistet";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KEC_RangeMarksInInlayRowMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksInInlayRow, false)
        {
            DevelopmentMessage = "Abketteln mit Schussangabe in Steuerspalte gefunden. Strickbarkeit nicht gewährleistet";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Null clears the pin list. An empty sequence leaves the list as it was, so callers
            // choose between those two outcomes.
            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
