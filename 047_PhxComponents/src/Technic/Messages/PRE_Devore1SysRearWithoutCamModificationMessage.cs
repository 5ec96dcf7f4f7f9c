/*
 * Builds the pre-condition evidence message for the system function 'Devore (1 System) rear' when
 * it is used without its necessary cam modification, as the German text reports. Each of the three
 * constructors passes this check's kind to the base class, sets the same text and wraps the
 * context argument. Each fills the back-reference lists of selection queries and pin positions
 * that locate the issue in the pattern. The constructors differ only in whether the query and pin
 * input is single, optional or a sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_Devore1SysRearWithoutCamModificationMessage
        : EvidenceMessage
    {
        /// <summary>
        /// An absent pin adds nothing to the pin list. A present pin X=8, Y=3 is stored as (8, 3,
        /// null), without control data.
        /// </summary>
        public PRE_Devore1SysRearWithoutCamModificationMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysRearWithoutCamModification, true)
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

            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(
                selectionQuery);
        }

        /// <summary>
        /// Records the required pin first, then appends the queries in the order the sequence
        /// yields them.
        /// </summary>
        public PRE_Devore1SysRearWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysRearWithoutCamModification, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });
        }

        /// <summary>
        /// Uses prepared pin tuples directly, so a null X or a caller-chosen control data kind
        /// survives into the message.
        /// </summary>
        public PRE_Devore1SysRearWithoutCamModificationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysRearWithoutCamModification, true)
        {
            this.DevelopmentMessage = "Systemfunktion 'Devore (1 System) hinten' ohne notwendige Schloss-Modifikation!";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });

            // When the pins are null, the list is cleared rather than an exception being thrown,
            // so the message ends with no pin reference.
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
