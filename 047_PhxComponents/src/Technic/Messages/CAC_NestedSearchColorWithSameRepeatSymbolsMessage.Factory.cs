/*
 * Produces the CAC evidence message for nested search colors inside the same repeat symbols. Every
 * constructor passes the CAC kind and this check's kind to EvidenceMessage, sets a fixed German
 * development text and a weakly held context, and fills the selection-query and pin
 * back-references. Callers choose by input: one query with an optional position, a query list with
 * one required position, or a query list with a nullable set of pin tuples that may carry a null X
 * or control data.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_NestedSearchColorWithSameRepeatSymbolsMessage : EvidenceMessage
    {
        public CAC_NestedSearchColorWithSameRepeatSymbolsMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NestedSearchColorWithSameRepeatSymbols, true)
        {
            if (pinPosition is not null)
            {
                // The pin is (X, Y, null): the coordinates come from the nullable struct's Value,
                // with no control data.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"Verschachtelte Suchfarben innerhalb derselben Wiederholsymbole sind nicht zulässig!";
            // Storing the context weakly means a reader of Context may find the target already
            // collected.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        public CAC_NestedSearchColorWithSameRepeatSymbolsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NestedSearchColorWithSameRepeatSymbols, true)
        {
            // Exactly one pin is always added, since this position cannot be null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Verschachtelte Suchfarben innerhalb derselben Wiederholsymbole sind nicht zulässig!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            return;
        }

        public CAC_NestedSearchColorWithSameRepeatSymbolsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NestedSearchColorWithSameRepeatSymbols, true)
        {
            this.DevelopmentMessage = $"Verschachtelte Suchfarben innerhalb derselben Wiederholsymbole sind nicht zulässig!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null list is copied into the pins entry by entry, then the constructor
            // returns. With a null list, the clear runs and the message ends with no pins.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
