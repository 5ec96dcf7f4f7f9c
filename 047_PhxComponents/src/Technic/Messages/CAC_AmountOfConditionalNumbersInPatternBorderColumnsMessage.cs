/*
 * Builds a CAC evidence message for the check on alternative numbers in pattern border columns.
 * Its German text says these numbers must each occur in equal count. All three constructors fill
 * the same inherited state: a development text, a weak reference to the context, selection queries
 * and pins. They differ only in how the pins are supplied: one optional position, one required
 * position, or a prepared sequence of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_AmountOfConditionalNumbersInPatternBorderColumnsMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_AmountOfConditionalNumbersInPatternBorderColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns, true)
        {
            // A pin is added only when a position is given. For example, (3, 7) becomes the tuple
            // (3, 7, null), with no control kind.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Alternative Nummern in Gestrickrandspalten müssen jeweils in gleicher Anzahl vorkommen!";

            // The context is held weakly, so this message does not keep it alive. Anyone reading
            // it must allow for the target having already been collected.
            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);

        }

        public CAC_AmountOfConditionalNumbersInPatternBorderColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Alternative Nummern in Gestrickrandspalten müssen jeweils in gleicher Anzahl vorkommen!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        }

        public CAC_AmountOfConditionalNumbersInPatternBorderColumnsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)>pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns, true)
        {

            DevelopmentMessage = "Alternative Nummern in Gestrickrandspalten müssen jeweils in gleicher Anzahl vorkommen!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples are copied as given, so these pins may carry a null x or a control kind. When
            // the sequence is null, the pin list is cleared instead, and the message ends up with
            // no pins.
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
