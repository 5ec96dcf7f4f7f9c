/*
 * Creates the CAC evidence message for an invalid order of repeat symbols. Its three constructors
 * share one pattern: call EvidenceMessage with the CAC kind and this check's kind, store the
 * German development text, wrap the context in a WeakReference, and add back-references as
 * selection queries and pin tuples. Callers pick an overload by what they have located: one query
 * with an optional single position, many queries with one position, or many queries with explicit
 * pin tuples.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_InvalidOrderOfRepeatSymbolsMessage : EvidenceMessage
    {
        public CAC_InvalidOrderOfRepeatSymbolsMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols, true)
        {
            if (pinPosition is not null)
            {
                // A pin is added only for a non-null position. It is stored as (X, Y, null), with
                // no control data attached.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"Unzulässige Reihenfolge der Wiederholsymbole gefunden!";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        /// <summary>
        /// Unlike the first overload, this position is not nullable, so exactly one pin is always
        /// added before the text and queries are set.
        /// </summary>
        public CAC_InvalidOrderOfRepeatSymbolsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Unzulässige Reihenfolge der Wiederholsymbole gefunden!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            return;
        }

        public CAC_InvalidOrderOfRepeatSymbolsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols, true)
        {
            this.DevelopmentMessage = $"Unzulässige Reihenfolge der Wiederholsymbole gefunden!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // With a null pin list the constructor falls through to the clear, so the message ends
            // without pins. A non-null list is appended entry by entry and then returns.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
