/*
 * Defines the PRE evidence message for the check PRE_NeedleActionInSystemSplit, with a fixed
 * developer text. Unlike its sibling message classes, it passes false as the third
 * base-constructor argument. Each of the three constructors records back-references into the
 * inherited BackReferencePins and BackReferenceStateSelections collections and wraps the context
 * in a WeakReference, so the message does not keep the context alive. The overloads take one query
 * with an optional position, many queries with a single position, or many queries with a list of
 * pin tuples.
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
    /// Sealed; all three constructors pass false as the third base argument.
    /// </summary>
    public sealed class PRE_NeedleActionInSystemSplitMessage : EvidenceMessage
    {
        /// <summary>
        /// With a null pinPosition, no pin is added, while the query is always appended.
        /// </summary>
        public PRE_NeedleActionInSystemSplitMessage(object context, string selectionQuery,
                                                    Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemSplit,
                       false)
        {
            // Behaviour is set to null for this single position, e.g. (2, 8) becomes (2, 8, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "System function for split not available";
            // The weak reference allows the context to be collected while the message is still
            // held.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Because the position is a non-nullable struct, one pin tuple is added unconditionally.
        /// </summary>
        public PRE_NeedleActionInSystemSplitMessage(object context, IEnumerable<string> selectionQueryList,
                                                    Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemSplit,
                       false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "System function for split not available";
            this.Context = new WeakReference<object>(context);

            // Each query is appended through Add in the order the sequence yields it.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Copies caller-built pin tuples, which may include a Behaviour value or a null X.
        /// </summary>
        public PRE_NeedleActionInSystemSplitMessage(object context,
                                                    IEnumerable<string> selectionQueryList,
                                                    IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemSplit,
                       false)
        {
            // The same wording is set in each overload, so edit all three together.
            this.DevelopmentMessage = "System function for split not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pinPositions clears the pin collection; selectionQueryList is used without a
            // null check.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
