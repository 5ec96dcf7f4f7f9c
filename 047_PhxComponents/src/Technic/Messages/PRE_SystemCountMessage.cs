/*
 * Builds the precondition evidence for a pattern that uses a system the machine does not have.
 * Each constructor passes PRE, PRE_SystemCount and true to EvidenceMessage. Each sets the
 * development text, keeps the context through a WeakReference and adds back references to the
 * failing state selections and pin positions. The overloads differ only in the shape of those
 * references: one query with an optional pin, many queries with one pin, or many queries with a
 * tuple list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_SystemCountMessage : EvidenceMessage
    {
        public PRE_SystemCountMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SystemCount, true)
        {
            // A null pin position is allowed and simply adds no pin reference.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "System not available";
            // The weak reference means the context may already be collected when the message is
            // read later.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_SystemCountMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SystemCount, true)
        {
            // The required position is stored with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "System not available";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_SystemCountMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SystemCount, true)
        {
            this.DevelopmentMessage = "System not available";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Each tuple is added unchanged. A null argument empties the pin list.
            if (pinPositions != null)
                pinPositions.ForEach(a =>
                {
                    this.BackReferencePins.PinPositions.Add(a);
                });
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
