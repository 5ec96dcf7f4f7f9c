/*
 * Builds the PRE evidence message for the check PRE_SymbolIdFound, with a fixed developer text.
 * Each constructor records back-references to the pattern by adding pin tuples to
 * BackReferencePins and query strings to BackReferenceStateSelections, both inherited from the
 * base class. The context is wrapped in a WeakReference, so the message does not keep it alive.
 * The three overloads differ only in how queries and positions are supplied.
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
    /// Sealed; all constructors pass true as the third base argument.
    /// </summary>
    public sealed class PRE_SymbolIdFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// An optional position: null adds no pin, while the query is always stored.
        /// </summary>
        public PRE_SymbolIdFoundMessage(object context, string selectionQuery,
                                        Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_SymbolIdFound,
                       true)
        {
            // The position is stored with a null Behaviour, e.g. (1, 2) as (1, 2, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "Design symbol found";
            // Weak storage lets the context be collected while the message is held.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Non-nullable position, so exactly one pin tuple is added.
        /// </summary>
        public PRE_SymbolIdFoundMessage(object context, IEnumerable<string> selectionQueryList,
                                        Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_SymbolIdFound,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "Design symbol found";
            this.Context = new WeakReference<object>(context);

            // Adds every query through Add, in enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Takes full tuples, so Behaviour and a null X pass through unchanged.
        /// </summary>
        public PRE_SymbolIdFoundMessage(object context,
                                        IEnumerable<string> selectionQueryList,
                                        IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_SymbolIdFound,
                       true)
        {
            this.DevelopmentMessage = "Design symbol found";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pin collection instead of adding entries.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
