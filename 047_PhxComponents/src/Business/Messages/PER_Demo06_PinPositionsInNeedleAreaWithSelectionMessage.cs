/*
 * Builds a PER evidence message tagged with the Demo06 repetition kind. It records pin positions,
 * selection queries, a wrapped context and a fixed development text on members the EvidenceMessage
 * base exposes. The three constructors accept the same data in different shapes: one query with an
 * optional position, several queries with one required position, or several queries with prepared
 * pin tuples. A single position is stored as an (X, Y, null) tuple, so the ControlDataKind element
 * is set only when callers pass tuples themselves.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo06_PinPositionsInNeedleAreaWithSelectionMessage : EvidenceMessage
    {
        /// <summary>
        /// If pinPosition is null, no pin entry is added and the message holds only the single
        /// selection query.
        /// </summary>
        public PER_Demo06_PinPositionsInNeedleAreaWithSelectionMessage(object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo06_PinPositionsInNeedleAreaWithSelection)
        {
            if (pinPosition.HasValue)
            {
                // For example, a position with X = 3 and Y = 7 is stored as the entry (3, 7,
                // null).
                BackReferencePins.PinPositions.Add((
                    pinPosition.Value.X,
                    pinPosition.Value.Y,
                    null));
            }

            DevelopmentMessage = "NFMK-Demo 6: Mehrere Pin-Positionen im Nadelbereich mit Selektion (dev)";
            // The target-typed new wraps the caller's object in the declared type of the Context
            // property.
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// pinPosition is not nullable here, so this constructor always adds exactly one pin entry.
        /// </summary>
        public PER_Demo06_PinPositionsInNeedleAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo06_PinPositionsInNeedleAreaWithSelection)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 6: Mehrere Pin-Positionen im Nadelbereich mit Selektion (dev)";
            Context = new(context);
            // Queries are appended in the order the sequence yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PER_Demo06_PinPositionsInNeedleAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo06_PinPositionsInNeedleAreaWithSelection)
        {
            DevelopmentMessage = "NFMK-Demo 6: Mehrere Pin-Positionen im Nadelbereich mit Selektion (dev)";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Each tuple is appended unchanged, including a null first element or a set
            // ControlDataKind.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // If no tuple sequence is passed, the pin list is cleared, so the message has no
                // pin positions once construction ends.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
