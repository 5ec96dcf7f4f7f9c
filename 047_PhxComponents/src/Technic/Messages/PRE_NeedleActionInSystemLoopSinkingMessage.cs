/*
 * Represents a PRE evidence message for the check PRE_NeedleActionInSystemLoopSinking, with a
 * fixed developer text. Back-references attached to it locate the pattern cells and state
 * selections involved. The three constructors fill the inherited BackReferencePins list with (X,
 * Y, Behaviour) tuples and BackReferenceStateSelections with query strings. The context is kept
 * only weakly, so it can be collected while the message lives. The overloads differ in whether
 * they take one or many queries and whether the position is optional, fixed or a list.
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
    public sealed class PRE_NeedleActionInSystemLoopSinkingMessage : EvidenceMessage
    {
        /// <summary>
        /// Optional-position form. With a null pinPosition, only the query is recorded and no pin
        /// is added.
        /// </summary>
        public PRE_NeedleActionInSystemLoopSinkingMessage(object context, string selectionQuery,
                                                          Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemLoopSinking,
                       true)
        {
            // Converts the position into a tuple with a null Behaviour; for example, (0, 15) is
            // stored as (0, 15, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "System function for loopsinking not available";
            // A WeakReference, so the message never prevents the context from being garbage
            // collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Takes a non-nullable position, so one pin entry is added unconditionally.
        /// </summary>
        public PRE_NeedleActionInSystemLoopSinkingMessage(object context, IEnumerable<string> selectionQueryList,
                                                          Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemLoopSinking,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "System function for loopsinking not available";
            this.Context = new WeakReference<object>(context);

            // Adds the queries one at a time through the Add method group, in the order the
            // sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Copies the caller's pin tuples as given, including any Behaviour and null X values that
        /// the other overloads cannot express.
        /// </summary>
        public PRE_NeedleActionInSystemLoopSinkingMessage(object context,
                                                          IEnumerable<string> selectionQueryList,
                                                          IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemLoopSinking,
                       true)
        {
            // The same developer text appears in each constructor and has to be edited in all
            // three.
            this.DevelopmentMessage = "System function for loopsinking not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pinPositions clears the collection rather than leaving its entries.
            // selectionQueryList has no matching null check.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
