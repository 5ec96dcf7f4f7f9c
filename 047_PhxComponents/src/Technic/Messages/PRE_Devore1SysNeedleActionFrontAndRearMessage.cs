/*
 * Builds the pre-condition evidence message warning, in German, that the 'Devore (1 System)'
 * needle action is also set on the opposite needle, which is not recommended. Every constructor
 * uses this check's kind in the base call, sets that text and wraps the caller's context. Every
 * constructor also records back-references as state selection queries and pin positions. The three
 * constructors differ in taking a single query or a sequence, and an optional pin, a required pin
 * or a list of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_Devore1SysNeedleActionFrontAndRearMessage
        : EvidenceMessage
    {
        /// <summary>
        /// The pin may be absent, in which case no pin entry is added. Otherwise, for example, X=1,
        /// Y=6 is stored as (1, 6, null).
        /// </summary>
        public PRE_Devore1SysNeedleActionFrontAndRearMessage(
            object context,
            string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNeedleActionFrontAndRear, true)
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

            this.DevelopmentMessage = "Nadelaktion 'Devore (1 System)' auch auf gegenüberliegenden Nadel gesetzt. Dies ist nicht empfohlen.";
            this.Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(
                selectionQuery);
        }

        /// <summary>
        /// Adds the one required pin and then each query in sequence order, keeping duplicates.
        /// </summary>
        public PRE_Devore1SysNeedleActionFrontAndRearMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNeedleActionFrontAndRear, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Nadelaktion 'Devore (1 System)' auch auf gegenüberliegenden Nadel gesetzt. Dies ist nicht empfohlen.";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });
        }

        /// <summary>
        /// Pin tuples are taken as supplied, so their control data kind and a possibly null X are
        /// kept rather than reset.
        /// </summary>
        public PRE_Devore1SysNeedleActionFrontAndRearMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNeedleActionFrontAndRear, true)
        {
            this.DevelopmentMessage = "Nadelaktion 'Devore (1 System)' auch auf gegenüberliegenden Nadel gesetzt. Dies ist nicht empfohlen.";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });

            // A null pin sequence is allowed. The pin list is then cleared instead of an exception
            // being thrown, and the message has no pin to point at.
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
