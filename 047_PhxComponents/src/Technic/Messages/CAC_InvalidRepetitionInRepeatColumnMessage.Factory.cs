/*
 * Builds the CAC evidence message reported when color segments run across several vertical
 * repetitions without defined repetition values. Every constructor calls EvidenceMessage with the
 * CAC kind and this check's kind, sets the German development text and a weakly held context, and
 * records selection queries and pins as back-references. Three overloads cover one query with an
 * optional position, a query list with one mandatory position, and a query list with a
 * caller-built, nullable list of pin tuples.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_InvalidRepetitionInRepeatColumnMessage : EvidenceMessage
    {
        public CAC_InvalidRepetitionInRepeatColumnMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRepetitionInRepeatColumn, true)
        {
            if (pinPosition is not null)
            {
                // With position (4, 7) this adds the pin (4, 7, null). When pinPosition is null
                // the pin list is left as the base constructor left it.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"Gibt es Farbsegmente, die in mehreren vertikalen Wiederholungen arbeiten, müssen definierte Wiederholungsangaben gemacht werden";
            // The message holds its context only through a WeakReference, so the message does not
            // keep the checked object reachable.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        public CAC_InvalidRepetitionInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRepetitionInRepeatColumn, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Gibt es Farbsegmente, die in mehreren vertikalen Wiederholungen arbeiten, müssen definierte Wiederholungsangaben gemacht werden";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // This return is the natural end of the constructor. Query order follows the
            // enumeration order of selectionQueryList.
            return;
        }

        public CAC_InvalidRepetitionInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRepetitionInRepeatColumn, true)
        {
            // The text and context are set before pins here, but no step depends on the others'
            // order.
            this.DevelopmentMessage = $"Gibt es Farbsegmente, die in mehreren vertikalen Wiederholungen arbeiten, müssen definierte Wiederholungsangaben gemacht werden";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            // Executed only for a null pinPositions argument. It empties the pin collection, so
            // the message points at selection queries alone.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
