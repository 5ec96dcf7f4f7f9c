/*
 * Produces the PRE evidence message for the check PRE_NeedleActionInSystemReceiveAdditional,
 * carrying a fixed developer text. The message records where the condition occurred by filling two
 * base-class collections: pin tuples in BackReferencePins and selection query strings in
 * BackReferenceStateSelections. The context is stored as a WeakReference and can be collected
 * independently of the message. Three overloads cover one query with an optional position, several
 * queries with one position, and several queries with a list of pin tuples.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Sealed message; true is passed as the third base argument in every constructor.
    /// </summary>
    public sealed class PRE_NeedleActionInSystemReceiveAdditionalMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition leaves the pins untouched, but the single query is still added.
        /// </summary>
        public PRE_NeedleActionInSystemReceiveAdditionalMessage(object context, string selectionQuery,
                                                                Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemReceiveAdditional,
                       true)
        {
            // The position is unwrapped and paired with a null Behaviour, so (5, 9) is stored as
            // (5, 9, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "System function for give from additional needle bed not available";
            // Held through a WeakReference; consumers must cope with the context having been
            // collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// The position cannot be null in this overload, so it always contributes exactly one pin
        /// tuple.
        /// </summary>
        public PRE_NeedleActionInSystemReceiveAdditionalMessage(object context, IEnumerable<string> selectionQueryList,
                                                                Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemReceiveAdditional,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "System function for give from additional needle bed not available";
            this.Context = new WeakReference<object>(context);

            // Forwards every query to Add, keeping enumeration order; an empty list adds none.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Takes complete pin tuples, so this is the only overload that can store a Behaviour value
        /// or a missing X.
        /// </summary>
        public PRE_NeedleActionInSystemReceiveAdditionalMessage(object context,
                                                                IEnumerable<string> selectionQueryList,
                                                                IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemReceiveAdditional,
                       true)
        {
            // The identical text set in the other constructors; keep all three in sync when
            // changing it.
            this.DevelopmentMessage = "System function for give from additional needle bed not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Only pinPositions is null-checked. A null value clears the pin collection instead of
            // adding anything.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
