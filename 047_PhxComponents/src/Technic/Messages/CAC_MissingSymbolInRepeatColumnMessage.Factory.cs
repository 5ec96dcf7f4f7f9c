/*
 * Creates the CAC evidence message for a repetition value missing from the repeat column. The
 * three constructors share one flow: call EvidenceMessage with the CAC kind and this check's kind,
 * set the German development text, wrap the context in a WeakReference and record where the
 * problem lies as selection queries and pins. Overloads cover a single query with an optional
 * position, many queries with one position, and many queries with a caller-supplied, nullable
 * pin-tuple list.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_MissingSymbolInRepeatColumnMessage : EvidenceMessage
    {
        public CAC_MissingSymbolInRepeatColumnMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingSymbolInRepeatColumn, true)
        {
            if (pinPosition is not null)
            {
                // The uint X widens to the tuple's uint? slot and control data is left null.
                // Without a position, no pin is added.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"Fehlende Wiederholungsangabe in Rapportspalte";
            // A WeakReference keeps the message from pinning the context object in memory.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        public CAC_MissingSymbolInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingSymbolInRepeatColumn, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Fehlende Wiederholungsangabe in Rapportspalte";
            this.Context = new System.WeakReference<object>(context);
            // ForEach calls Add once per query, preserving the order of selectionQueryList.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            return;
        }

        public CAC_MissingSymbolInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingSymbolInRepeatColumn, true)
        {
            this.DevelopmentMessage = $"Fehlende Wiederholungsangabe in Rapportspalte";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null pinPositions skips this block and ends in the clear, leaving no pins.
            // Otherwise, every supplied tuple is added and the early return skips the clear.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
