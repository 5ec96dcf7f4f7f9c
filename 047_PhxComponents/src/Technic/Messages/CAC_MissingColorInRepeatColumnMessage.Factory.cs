/*
 * Builds the CAC evidence message for a color missing from the repeat column. Each constructor
 * calls EvidenceMessage with the CAC kind and this check's kind, assigns the German development
 * text, keeps the context in a WeakReference and adds selection queries plus pin tuples as
 * back-references. The overloads accept one query with an optional position, a query list with one
 * required position, or a query list with a nullable sequence of prepared pins.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_MissingColorInRepeatColumnMessage : EvidenceMessage
    {
        public CAC_MissingColorInRepeatColumnMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingColorInRepeatColumn, true)
        {
            if (pinPosition is not null)
            {
                // Only a non-null position yields a pin, stored as (X, Y) with null control data.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"Fehlende Farbe in Rapportspalte";
            // Because Context is a weak reference, this message does not keep the checked object
            // from being collected.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        public CAC_MissingColorInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingColorInRepeatColumn, true)
        {
            // This pin is added unconditionally, since the parameter is a non-nullable struct.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Fehlende Farbe in Rapportspalte";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            return;
        }

        public CAC_MissingColorInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingColorInRepeatColumn, true)
        {
            this.DevelopmentMessage = $"Fehlende Farbe in Rapportspalte";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // For a non-null sequence, each tuple is appended and the constructor returns. A null
            // sequence instead reaches the clear, which empties the pin list.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
