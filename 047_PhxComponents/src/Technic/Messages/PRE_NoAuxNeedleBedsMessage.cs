/*
 * Builds the PRE evidence message for the check PRE_NoAuxNeedleBeds, carrying a fixed developer
 * text. The message records back-references so the finding can be traced: pin tuples go into
 * BackReferencePins and selection queries into BackReferenceStateSelections, both inherited
 * collections. The context is held by a WeakReference, so the message does not stop it from being
 * collected. The three overloads differ only in taking one or many queries and an optional, fixed
 * or listed set of positions.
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
    /// Sealed message type; each constructor passes true as the third base argument.
    /// </summary>
    public sealed class PRE_NoAuxNeedleBedsMessage : EvidenceMessage
    {
        /// <summary>
        /// The position is optional here; when it is null, only the query is stored.
        /// </summary>
        public PRE_NoAuxNeedleBedsMessage(object context, string selectionQuery,
                                          Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoAuxNeedleBeds,
                       true)
        {
            // Produces one tuple with a null Behaviour, e.g. position (20, 1) gives (20, 1, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "Needle actions for additional needle beds found, but additional needle beds are not available";
            // Weakly referenced, so readers must allow for the context having been collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Non-nullable position, so exactly one pin entry is always added.
        /// </summary>
        public PRE_NoAuxNeedleBedsMessage(object context, IEnumerable<string> selectionQueryList,
                                          Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoAuxNeedleBeds,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "Needle actions for additional needle beds found, but additional needle beds are not available";
            this.Context = new WeakReference<object>(context);

            // Passes each query to Add in turn; an empty sequence leaves no queries added.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// The only overload that stores caller-built tuples, so Behaviour and a null X can appear
        /// in its entries.
        /// </summary>
        public PRE_NoAuxNeedleBedsMessage(object context,
                                          IEnumerable<string> selectionQueryList,
                                          IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoAuxNeedleBeds,
                       true)
        {
            // The same text is repeated in all three constructors and must be kept identical.
            this.DevelopmentMessage = "Needle actions for additional needle beds found, but additional needle beds are not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pins instead of adding entries. Only this parameter is
            // guarded against null.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
