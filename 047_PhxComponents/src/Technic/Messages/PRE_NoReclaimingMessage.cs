/*
 * Creates the PRE evidence message for the check PRE_NoReclaiming, with a fixed developer text.
 * Back-references to the affected positions and state selections are added to the inherited
 * BackReferencePins and BackReferenceStateSelections collections. The context is kept through a
 * WeakReference, so it can be garbage collected independently of the message. Three overloads
 * accept one query with an optional position, many queries with one position, or many queries with
 * a list of pin tuples.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using Phx.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Sealed; every constructor passes true as the third base argument.
    /// </summary>
    public sealed class PRE_NoReclaimingMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition skips the pin entry; the query is added regardless.
        /// </summary>
        public PRE_NoReclaimingMessage(object context, string selectionQuery,
                                       Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoReclaiming,
                       true)
        {
            // Builds a tuple with a null Behaviour, so (6, 11) is stored as (6, 11, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "Reclaiming found, but reclaiming is not available";
            // The message does not keep the context alive, because only a weak reference is
            // stored.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Takes a non-nullable position, so it always adds one pin tuple.
        /// </summary>
        public PRE_NoReclaimingMessage(object context, IEnumerable<string> selectionQueryList,
                                       Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoReclaiming,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "Reclaiming found, but reclaiming is not available";
            this.Context = new WeakReference<object>(context);

            // Appends each query via Add, following the sequence's enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Copies the given tuples directly, so a Behaviour value or a null X is preserved.
        /// </summary>
        public PRE_NoReclaimingMessage(object context,
                                       IEnumerable<string> selectionQueryList,
                                       IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoReclaiming,
                       true)
        {
            // The same text is also set in the other two constructors.
            this.DevelopmentMessage = "Reclaiming found, but reclaiming is not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Only pinPositions is null-checked. A null value clears the pin collection rather
            // than leaving it as it was.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
