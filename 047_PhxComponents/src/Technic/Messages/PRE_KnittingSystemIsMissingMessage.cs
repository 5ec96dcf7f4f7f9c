/*
 * Builds the PRE-kind evidence message that reports a missing knitting system. The three
 * constructors share one pattern: pass the same message kind, check kind and true to the base
 * class, set the fixed development text, wrap the context object and fill the pin and
 * selection-query back-reference lists. They differ only in how many queries they take and in
 * whether the pin is optional, required or a sequence of tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_KnittingSystemIsMissingMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin. Otherwise one pin is added with its kind set to null.
        /// </summary>
        public PRE_KnittingSystemIsMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingSystemIsMissing, true)
        {
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Knitting-System is missing";
            Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The non-nullable pinPosition is always turned into one pin.
        /// </summary>
        public PRE_KnittingSystemIsMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingSystemIsMissing, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Knitting-System is missing";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins arrive as tuples and are added unchanged.
        /// </summary>
        public PRE_KnittingSystemIsMissingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingSystemIsMissing, true)
        {
            this.DevelopmentMessage = "Knitting-System is missing";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                // A null pin sequence clears the list, so no pins remain.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
