/*
 * Builds a KED evidence message of kind KED_CollectionClampError and passes false as the base's
 * third argument. Its German development text says rows were found whose knitting elements give
 * contradicting collection-clamp settings, and that the most frequent value was copied into the
 * pattern's control column. No named parameters are added, and the text has no placeholder. Each
 * constructor stores a weak reference to the caller's context, records one or more state selection
 * queries, and attaches pins from an optional single position, one required position or an
 * optional sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KED_CollectionClampErrorMessage
        : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_CollectionClampErrorMessage(
            Object context,
            String selectionQuery,
            Position<UInt32>? pinPosition
        ) : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_CollectionClampError,
                false
            )
        {

            // With no position, no pin is recorded.
            if (pinPosition.HasValue)
            {
                // The cast types the null as ControlDataKind?, the same third element the other
                // overloads store with a bare null.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }

            DevelopmentMessage = "Es wurden Reihen gefunden mit widersprüchlichen Vorgaben zu Sammelklemmen in den Strickelementen. Der am häufigsten vorkommende Wert wurde in die Steuerspalte des Musters übernommen";

            // Context is held weakly, so the message does not keep the context object alive.
            this.Context = new WeakReference<Object>(context);
            // The single query becomes the only selection query this constructor adds.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_CollectionClampErrorMessage(
            Object context,
            IEnumerable<String> selectionQueryList,
            Position<UInt32> pinPosition
        ) : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_CollectionClampError,
                false
            )
        {

            // Here the position is not nullable, so exactly one pin is always added.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Es wurden Reihen gefunden mit widersprüchlichen Vorgaben zu Sammelklemmen in den Strickelementen. Der am häufigsten vorkommende Wert wurde in die Steuerspalte des Musters übernommen";

            this.Context = new WeakReference<Object>(context);

            // Adds each query from the list by passing the collection's Add as a method group.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_CollectionClampErrorMessage(
            Object context,
            IEnumerable<String> selectionQueryList,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        ) : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_CollectionClampError,
                false
            )
        {
            DevelopmentMessage = "Es wurden Reihen gefunden mit widersprüchlichen Vorgaben zu Sammelklemmen in den Strickelementen. Der am häufigsten vorkommende Wert wurde in die Steuerspalte des Musters übernommen";

            this.Context = new WeakReference<Object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears PinPositions; an empty one adds nothing.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion
    }
}
