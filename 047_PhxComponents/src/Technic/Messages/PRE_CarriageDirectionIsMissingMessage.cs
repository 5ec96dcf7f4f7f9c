/*
 * Builds the PRE-kind evidence message that reports a missing carriage direction. Each of the
 * three constructors passes the same message kind, check kind and true to the base class, sets the
 * fixed development text, wraps the caller's context and fills the pin and selection-query
 * back-reference lists. The overloads differ only in whether they take one query or many, and
 * whether they take one optional pin, one required pin or a sequence of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_CarriageDirectionIsMissingMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition records no pin. A present one becomes a single pin whose kind is
        /// null.
        /// </summary>
        public PRE_CarriageDirectionIsMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CarriageDirectionIsMissing, true)
        {
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "CarriageDirection is missing";
            Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin is always added here because pinPosition is not nullable.
        /// </summary>
        public PRE_CarriageDirectionIsMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CarriageDirectionIsMissing, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "CarriageDirection is missing";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Tuples are copied as given, so a null X or a set kind passes through unchanged.
        /// </summary>
        public PRE_CarriageDirectionIsMissingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_CarriageDirectionIsMissing, true)
        {
            this.DevelopmentMessage = "CarriageDirection is missing";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                // A null sequence leaves the pin list emptied rather than untouched.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
