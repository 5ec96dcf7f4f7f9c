/*
 * Builds a CAC evidence message for alternative numbers in repetition columns that are absent from
 * the simple repetition columns. Its German text says every such number must also appear in the
 * simple repetition columns. Each constructor records the development text, a weak handle to the
 * context, the selection queries, and the pins taken from its own parameter shape. The
 * single-position constructors always create pins with a null control kind, while the tuple
 * constructor passes through whatever the caller supplies.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumnsMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns, true)
        {
            // A null position is skipped, so the message may carry a query but no pin.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Alle in den Wiederholspalten vorkommenden Alternative Nummern müssen in den Einfachwiederholspalten vorhanden sein!";

            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);

        }

        public CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Alle in den Wiederholspalten vorkommenden Alternative Nummern müssen in den Einfachwiederholspalten vorhanden sein!";

            // Stored as a weak reference so that this message does not extend the context's
            // lifetime.
            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        }

        public CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumnsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)>pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns, true)
        {

            DevelopmentMessage = "Alle in den Wiederholspalten vorkommenden Alternative Nummern müssen in den Einfachwiederholspalten vorhanden sein!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // If the sequence is present, each tuple is added unchanged, including a null x. If it
            // is null, the pin list is cleared and the message carries no pins.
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
