/*
 * Records the precondition failure where an autarkic system appears in the pattern but the
 * selected machine is not autarkic. All three constructors hand the PRE kind, PRE_MachineADFSystem
 * and true to EvidenceMessage. Each then stores the same development text and wraps the caller's
 * context in a WeakReference. Each also links the message back to the offending state selections
 * and pin positions, and the overloads differ only in how those links are supplied.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MachineADFSystemMessage : EvidenceMessage
    {
        /// <summary>
        /// Use this overload for one selection query and at most one pin. When pinPosition is null,
        /// the pin list is left untouched.
        /// </summary>
        public PRE_MachineADFSystemMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineADFSystem, true)
        {
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Autarkic system found, but no autarkic machine used";
            // The context is held weakly, so the message does not extend its lifetime.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_MachineADFSystemMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineADFSystem, true)
        {
            // This position is always recorded, with a null kind, because the Position<uint>
            // parameter cannot be null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Autarkic system found, but no autarkic machine used";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_MachineADFSystemMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineADFSystem, true)
        {
            this.DevelopmentMessage = "Autarkic system found, but no autarkic machine used";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Each given tuple is appended as is. Passing null instead clears the pin list.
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
