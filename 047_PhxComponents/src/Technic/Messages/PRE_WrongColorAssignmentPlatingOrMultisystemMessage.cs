/*
 * Reports a plating or multisystem color assignment in which at least one color is invalid or no
 * color is assigned. All three constructors pass PRE, PRE_WrongColorAssignmentPlatingOrMultisystem
 * and true to EvidenceMessage. Each stores the same development text and a WeakReference to the
 * context. Each then links the message to the affected state selections and pin positions. Which
 * constructor to call depends on whether the caller has one query or several, and whether pins
 * come as a single Position<uint> or as (X, Y, Kind) tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WrongColorAssignmentPlatingOrMultisystemMessage : EvidenceMessage
    {
        public PRE_WrongColorAssignmentPlatingOrMultisystemMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WrongColorAssignmentPlatingOrMultisystem, true)
        {
            // The pin is added only when a position is present. The selection query is added in
            // every case, even if it is null.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Invalid plating or multisystem color. At least one of the assigned colors is not valid or there is not assigned color";
            // Holding the context weakly keeps this message from extending the context's lifetime.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_WrongColorAssignmentPlatingOrMultisystemMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WrongColorAssignmentPlatingOrMultisystem, true)
        {
            // This overload always records one pin, built from the position's X and Y with a null
            // kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Invalid plating or multisystem color. At least one of the assigned colors is not valid or there is not assigned color";
            this.Context = new WeakReference<object>(context);
            // Queries are appended in sequence order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_WrongColorAssignmentPlatingOrMultisystemMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WrongColorAssignmentPlatingOrMultisystem, true)
        {
            this.DevelopmentMessage = "Invalid plating or multisystem color. At least one of the assigned colors is not valid or there is not assigned color";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Supplied tuples keep their own X, Y and Kind values. When null is passed, the pin
            // list is cleared rather than left as the base constructor set it.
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
