/*
 * Builds a precondition evidence message of kind PRE for the check
 * PRE_NeedleActionInSystemDeliverAdditional, with a fixed developer text. It also attaches
 * back-references that point to where the condition was found. Each of the three constructors
 * fills the same two base-class collections: pin positions go into BackReferencePins and selection
 * query strings go into BackReferenceStateSelections. The caller's context is held only through a
 * WeakReference, so the message does not keep that object alive. The constructors differ only in
 * how many queries and positions they take and whether a missing position is allowed.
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
    /// Sealed, so these three constructors are the only ways to build this message; every one
    /// passes true as the third base argument.
    /// </summary>
    public sealed class PRE_NeedleActionInSystemDeliverAdditionalMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form. The position is optional: a null position adds no pin entry, but the
        /// query is still recorded.
        /// </summary>
        public PRE_NeedleActionInSystemDeliverAdditionalMessage(object context, string selectionQuery,
                                                                Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemDeliverAdditional,
                       true)
        {
            // A supplied position becomes one tuple with a null Behaviour, so (3, 7) is stored as
            // (3, 7, null); X is widened to uint? implicitly.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "System function for give to additional needle bed not available";
            // Because of the WeakReference, the context can be garbage collected while the message
            // still exists, so anyone reading it must handle a missing target.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Multi-query form for one known position. Position is a non-nullable struct here, so
        /// exactly one pin entry is added.
        /// </summary>
        public PRE_NeedleActionInSystemDeliverAdditionalMessage(object context, IEnumerable<string> selectionQueryList,
                                                                Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemDeliverAdditional,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "System function for give to additional needle bed not available";
            this.Context = new WeakReference<object>(context);

            // Hands each query to Add in enumeration order; an empty sequence adds no queries.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Full form, taking ready-made pin tuples. These may carry a null X or a Behaviour value,
        /// which the other two constructors never produce.
        /// </summary>
        public PRE_NeedleActionInSystemDeliverAdditionalMessage(object context,
                                                                IEnumerable<string> selectionQueryList,
                                                                IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NeedleActionInSystemDeliverAdditional,
                       true)
        {
            // All three constructors set the same developer text, so any change to the wording has
            // to be repeated in each.
            this.DevelopmentMessage = "System function for give to additional needle bed not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Only pinPositions is checked for null. When it is null, the pin collection is
            // cleared, dropping any entries it held, rather than being left as it was.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
