/*
 * Builds the pre-condition evidence message for the system function 'Devore (1 System) front' when
 * it is used without the required cam modification, according to its German text. All three
 * constructors give the base class this check's kind, set one shared text and wrap the supplied
 * context. They then fill the state selection queries and pin positions that let the message point
 * back into the pattern. The constructors vary only in the shape of the query and pin input they
 * take.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_Devore1SysFrontWithoutCamModificationMessage
        : EvidenceMessage
    {
        /// <summary>
        /// With no pin position, the pin list is left as the base class created it. A given
        /// position X=5, Y=9 becomes (5, 9, null).
        /// </summary>
        public PRE_Devore1SysFrontWithoutCamModificationMessage(
            object context,
            string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysFrontWithoutCamModification, true)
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

            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) vorne' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(
                selectionQuery);
        }

        /// <summary>
        /// The required pin is added before the queries. The queries keep their sequence order and
        /// any repeats.
        /// </summary>
        public PRE_Devore1SysFrontWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysFrontWithoutCamModification, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) vorne' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });
        }

        /// <summary>
        /// Accepts finished pin tuples and adds each one as given, keeping a nullable X and any
        /// control data kind the caller set.
        /// </summary>
        public PRE_Devore1SysFrontWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysFrontWithoutCamModification, true)
        {
            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) vorne' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });

            // A null pin sequence clears the pin list rather than raising an exception, so no pin
            // reference remains.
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
