/*
 * Builds the CAC evidence message raised when differing repeat symbols share one search color.
 * Each of the three constructors passes the same message-kind pair to EvidenceMessage, sets a
 * fixed German development text, keeps the checked object only weakly and records selection
 * queries and pins that point back to the offending state. The constructors differ only in how
 * many queries and pins they take: one query with an optional position, several queries with one
 * required position, or several queries with a ready-made pin list.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_DifferentRepeatSymbolsWithSameSearchColorMessage : EvidenceMessage
    {
        public CAC_DifferentRepeatSymbolsWithSameSearchColorMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentRepeatSymbolsWithSameSearchColor, true)
        {
            if (pinPosition is not null)
            {
                // The position's X and Y become a pin tuple with no control data. A null position
                // adds nothing, so the message can have no pin at all.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"Unterschiedliche Wiederholsymbole mit derselben Suchfarbe sind nicht zulässig!";
            // A WeakReference does not keep the checked object alive, so code that reads Context
            // must handle a target that has already been collected.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        public CAC_DifferentRepeatSymbolsWithSameSearchColorMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentRepeatSymbolsWithSameSearchColor, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Unterschiedliche Wiederholsymbole mit derselben Suchfarbe sind nicht zulässig!";
            this.Context = new System.WeakReference<object>(context);
            // Each query string is passed to Add in enumeration order, so the message keeps the
            // caller's order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            return;
        }

        public CAC_DifferentRepeatSymbolsWithSameSearchColorMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentRepeatSymbolsWithSameSearchColor, true)
        {
            this.DevelopmentMessage = $"Unterschiedliche Wiederholsymbole mit derselben Suchfarbe sind nicht zulässig!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            // Reached only when pinPositions is null, because the non-null branch returns early.
            // Clearing empties whatever the pin list holds at this point, so the message carries
            // no pins.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
