/*
 * Builds a CAC evidence message stating, in German, that nested occurrences of alternative numbers
 * are not permitted. Each of the three constructors stores the text, holds the context weakly, and
 * adds the selection queries and pins. Pins come from an optional position, a required position,
 * or a tuple sequence that may already include control kinds.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_NestedConditionalNumbersMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_NestedConditionalNumbersMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NestedConditionalNumbers, true)
        {
            // A non-null position such as (2, 15) is stored as (2, 15, null). A null position adds
            // no pin.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Verschachteltes Vorkommen von Alternativen Nummern ist nicht zulässig!";

            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_NestedConditionalNumbersMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NestedConditionalNumbers, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Verschachteltes Vorkommen von Alternativen Nummern ist nicht zulässig!";

            this.Context = new System.WeakReference<object>(context);

            // The queries are appended in the order in which the list yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_NestedConditionalNumbersMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NestedConditionalNumbers, true)
        {

            DevelopmentMessage = "Verschachteltes Vorkommen von Alternativen Nummern ist nicht zulässig!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Each tuple is added exactly as given. A null sequence instead clears the pin list,
            // so the message has no pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion


    }
}
