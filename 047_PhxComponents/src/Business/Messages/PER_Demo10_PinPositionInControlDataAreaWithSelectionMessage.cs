/*
 * Builds a PER evidence message tagged with the Demo10 kind, for a pin position in the
 * control-data area together with a selection. It stores the caller's context, one or more
 * selection queries and pin entries on the EvidenceMessage base, and sets a fixed development
 * text. There are three overloads: an optional single position with one query, a required position
 * with a query list, and a query list with explicit pin tuples. Only the tuple overload can record
 * a ControlDataKind or a null first coordinate.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo10_PinPositionInControlDataAreaWithSelectionMessage : EvidenceMessage
    {
        /// <summary>
        /// If pinPosition is null, the pin list gets no entry from this constructor, and the one
        /// query is still recorded.
        /// </summary>
        public PER_Demo10_PinPositionInControlDataAreaWithSelectionMessage(object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo10_PinPositionInControlDataAreaWithSelection)
        {
            if (pinPosition.HasValue)
            {
                // Example: X = 5 and Y = 2 are stored as (5, 2, null).
                BackReferencePins.PinPositions.Add((
                    pinPosition.Value.X,
                    pinPosition.Value.Y,
                    null));
            }

            DevelopmentMessage = "NFMK-Demo 10: Pin-Position in den Steuerspalten mit Selektion (dev)";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// This overload always contributes one pin, because its position parameter is not
        /// nullable.
        /// </summary>
        public PER_Demo10_PinPositionInControlDataAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo10_PinPositionInControlDataAreaWithSelection)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 10: Pin-Position in den Steuerspalten mit Selektion (dev)";
            Context = new(context);
            // The query list is enumerated once, and each string is added in sequence.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PER_Demo10_PinPositionInControlDataAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo10_PinPositionInControlDataAreaWithSelection)
        {
            DevelopmentMessage = "NFMK-Demo 10: Pin-Position in den Steuerspalten mit Selektion (dev)";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // The tuple sequence is copied entry by entry, with no conversion.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null tuple sequence clears the pin list rather than adding nothing.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
