/*
 * Builds the pre-condition evidence message stating, in German, that the needle actions 'tuck' and
 * 'collect left needles with tuck at tuck height' require different knitting systems. Every
 * constructor sends this check's kind to the base class, sets the same text and wraps the given
 * context. Every constructor also records where the conflict lies, using state selection queries
 * and pin positions. The three constructors differ only in accepting one query or a sequence, and
 * an optional pin, a required pin or ready pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WarpCollectAndTuckMessage
        : EvidenceMessage
    {
        /// <summary>
        /// Only a present pin adds an entry. For example, X=6, Y=0 becomes (6, 0, null), and a null
        /// position leaves the list as created.
        /// </summary>
        public PRE_WarpCollectAndTuckMessage(
            object context,
            string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpCollectAndTuck, true)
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

            this.DevelopmentMessage = "Die Nadelaktionen 'Fang' und 'stehengelassene Nadeln Einsammeln mit Fang in Fanghöhe' erfordern unterschiedliche Stricksysteme.";
            this.Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(
                selectionQuery);
        }

        /// <summary>
        /// Adds the required pin and then appends the queries in their sequence order, duplicates
        /// included.
        /// </summary>
        public PRE_WarpCollectAndTuckMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpCollectAndTuck, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Die Nadelaktionen 'Fang' und 'stehengelassene Nadeln Einsammeln mit Fang in Fanghöhe' erfordern unterschiedliche Stricksysteme.";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });
        }

        /// <summary>
        /// Pin tuples are added as given, keeping their control data kind and any null X.
        /// </summary>
        public PRE_WarpCollectAndTuckMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpCollectAndTuck, true)
        {
            this.DevelopmentMessage = "Die Nadelaktionen 'Fang' und 'stehengelassene Nadeln Einsammeln mit Fang in Fanghöhe' erfordern unterschiedliche Stricksysteme.";
            this.Context = new(context);
            selectionQueryList.ForEach(query =>
            {
                this.BackReferenceStateSelections.SelectionQueries.Add(
                    query);
            });

            // A null pin sequence is accepted and clears the pin list, so the message carries no
            // pin reference.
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
