/*
 * Builds the precondition evidence for a tuck needle action placed in a system that cannot tuck.
 * All three constructors send PRE, PRE_NeedleActionInSystemTuck and true to EvidenceMessage. Each
 * then assigns the same development text and a WeakReference to the context. They attach back
 * references to state selections and pin positions, and differ only in whether one query or
 * several are given and whether pins come as one Position<uint> or as tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_NeedleActionInSystemTuckMessage : EvidenceMessage
    {
        public PRE_NeedleActionInSystemTuckMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemTuck, true)
        {
            // Skipping a null position leaves the pin list as the base constructor set it up.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "System function for tuck not available";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_NeedleActionInSystemTuckMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemTuck, true)
        {
            // The position is required here and is stored as (X, Y, null) because it carries no
            // ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "System function for tuck not available";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_NeedleActionInSystemTuckMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemTuck, true)
        {
            this.DevelopmentMessage = "System function for tuck not available";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples are appended one by one, keeping their order and any duplicates. With null,
            // the pin list is cleared.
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
