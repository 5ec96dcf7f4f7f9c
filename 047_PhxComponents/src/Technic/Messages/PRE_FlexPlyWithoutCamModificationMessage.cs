/*
 * Builds the pre-condition evidence message for the system function 'FlexPly front and rear' when
 * it is used without the cam modification it requires, per its German text. The three constructors
 * share the base call with this check's kind, the same text and the wrapping of the caller's
 * context. They then record back-references as state selection queries and pin positions. They
 * differ in accepting one query or many, and an optional pin, a required pin or a pin tuple
 * sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_FlexPlyWithoutCamModificationMessage
        : EvidenceMessage
    {
        /// <summary>
        /// The pin is optional. A null position adds no entry, and X=2, Y=11 becomes (2, 11, null).
        /// </summary>
        public PRE_FlexPlyWithoutCamModificationMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyWithoutCamModification, true)
        {
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add(
                    (
                        pinPosition.Value.X,
                        pinPosition.Value.Y,
                        default(ControlDataKind?)
                    ));
            }

            this.DevelopmentMessage = "Systemfunktion 'FlexPly vorne und hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(
                selectionQuery);
        }

        /// <summary>
        /// The single pin is added before the queries, and every query is kept in sequence order.
        /// </summary>
        public PRE_FlexPlyWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyWithoutCamModification, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Systemfunktion 'FlexPly vorne und hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });
        }

        /// <summary>
        /// Adds caller-built pin tuples unchanged, including a null X or a set control data kind.
        /// </summary>
        public PRE_FlexPlyWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyWithoutCamModification, true)
        {
            this.DevelopmentMessage = "Systemfunktion 'FlexPly vorne und hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });

            // Passing null pins does not throw. The pin list is emptied instead, leaving no pin
            // back-reference.
            if (pinPositions != null)
            {
                pinPositions.ForEach(position =>
                {
                    this.BackReferencePins.PinPositions.Add(position);
                });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
