/*
 * Produces a PER evidence message marked with the Demo08 kind, covering selections in both the
 * needle area and the control-data area. Callers supply a context object, one or more selection
 * queries and pin data. The pin data arrives as an optional position, a required position or a
 * sequence of (uint?, uint, ControlDataKind?) tuples. Every constructor sets the same development
 * text and wraps the context through the Context property. Position-based overloads add at most
 * one pin, and the tuple-based overload can add any number of pins or clear the list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo08_SelectionInNeedleAndControlDataAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition is allowed. In that case only the selection query and the context are
        /// recorded.
        /// </summary>
        public PER_Demo08_SelectionInNeedleAndControlDataAreaMessage(object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo08_SelectionInNeedleAndControlDataArea)
        {
            if (pinPosition.HasValue)
            {
                // The third tuple element stays null because a bare position has no
                // ControlDataKind.
                BackReferencePins.PinPositions.Add((
                    pinPosition.Value.X,
                    pinPosition.Value.Y,
                    null));
            }

            DevelopmentMessage = "NFMK-Demo 8: Selektion im NadelBereich und in den Steuerspalten (dev)";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Exactly one pin entry is added here, built from the non-nullable position.
        /// </summary>
        public PER_Demo08_SelectionInNeedleAndControlDataAreaMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo08_SelectionInNeedleAndControlDataArea)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 8: Selektion im NadelBereich und in den Steuerspalten (dev)";
            Context = new(context);
            // Multiple queries are passed through the ForEach extension, with Add as the callback
            // for each string.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PER_Demo08_SelectionInNeedleAndControlDataAreaMessage(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo08_SelectionInNeedleAndControlDataArea)
        {
            DevelopmentMessage = "NFMK-Demo 8: Selektion im NadelBereich und in den Steuerspalten (dev)";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Passing tuples lets callers supply a null first coordinate or a ControlDataKind,
            // which the position overloads cannot express.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null means no pins, so the pin list is explicitly cleared.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
