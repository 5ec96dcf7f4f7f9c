/*
 * Builds the pre-condition evidence message for the system function 'Devore (1 System) front and
 * rear' when it is used without the cam modification it needs, as the German text states. Each of
 * the three constructors hands the base class this check's kind, sets the same text and wraps the
 * caller's context object. Each also records where the problem sits, as state selection queries
 * and pin positions. The constructors differ in taking one query or several, and one optional pin,
 * one required pin or a prepared pin list.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_Devore1SysFrontRearWithoutCamModificationMessage
        : EvidenceMessage
    {
        /// <summary>
        /// The pin is optional here. Only a present position adds an entry, stored as (X, Y, null);
        /// for example, X=10, Y=2 gives (10, 2, null).
        /// </summary>
        public PRE_Devore1SysFrontRearWithoutCamModificationMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysFrontRearWithoutCamModification, true)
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

            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) vorne und hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(
                selectionQuery);
        }

        /// <summary>
        /// Records the single required pin first, then appends every query from the sequence in the
        /// order it yields them.
        /// </summary>
        public PRE_Devore1SysFrontRearWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysFrontRearWithoutCamModification, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) vorne und hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });
        }

        /// <summary>
        /// Pins arrive as finished tuples and are added unchanged, so callers can supply their own
        /// control data kind or a null X.
        /// </summary>
        public PRE_Devore1SysFrontRearWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysFrontRearWithoutCamModification, true)
        {
            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) vorne und hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });

            // Passing null for the pins does not throw. The pin list is emptied instead, leaving
            // the message with no pin back-reference.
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
