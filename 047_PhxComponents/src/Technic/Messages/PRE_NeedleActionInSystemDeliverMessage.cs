/*
 * Creates the PRE evidence message for the check PRE_NeedleActionInSystemDeliver and gives it a
 * fixed developer text. Pin positions and selection queries are recorded as back-references so the
 * finding can be traced to its source. Three constructors feed the inherited BackReferencePins and
 * BackReferenceStateSelections collections; they accept one query with an optional position, many
 * queries with one position, or many queries with many positions. The context object is wrapped in
 * a WeakReference, so holding the message does not keep the context from being collected.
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
    public sealed class PRE_NeedleActionInSystemDeliverMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition only skips the pin entry; selectionQuery is added either way.
        /// </summary>
        public PRE_NeedleActionInSystemDeliverMessage(object context, string selectionQuery,
                                                      Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemDeliver,
                       true)
        {
            // The nullable struct is unwrapped through Value, and Behaviour is left null, e.g.
            // (12, 4) becomes (12, 4, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "System function for give to needle bed not available";
            // Stored weakly, so the referenced context may be collected before the message is
            // read.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Always records exactly one pin, because the position here cannot be null.
        /// </summary>
        public PRE_NeedleActionInSystemDeliverMessage(object context, IEnumerable<string> selectionQueryList,
                                                      Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemDeliver,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "System function for give to needle bed not available";
            this.Context = new WeakReference<object>(context);

            // Each query in the sequence is passed to Add in turn, keeping enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// The only constructor that can store a Behaviour value or a null X, since it copies the
        /// caller's tuples unchanged.
        /// </summary>
        public PRE_NeedleActionInSystemDeliverMessage(object context,
                                                      IEnumerable<string> selectionQueryList,
                                                      IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemDeliver,
                       true)
        {
            // This text is duplicated in all three constructors and must stay in step across them.
            this.DevelopmentMessage = "System function for give to needle bed not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pin collection instead of adding entries; only this
            // argument is guarded against null, not selectionQueryList.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
