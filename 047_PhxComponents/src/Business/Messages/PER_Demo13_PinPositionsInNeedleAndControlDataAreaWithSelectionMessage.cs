/*
 * Builds a PER evidence message tagged with the Demo13 kind, for pin positions in the needle area
 * and the control-data area with a selection. The constructors fill the EvidenceMessage base with
 * pin entries, selection queries, a wrapped context and a fixed development text. Pin data arrives
 * as an optional position, a required position or a list of tuples. Bare positions get a null
 * ControlDataKind, while tuples keep theirs. If the tuple list is null, the pin list is cleared.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelectionMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition skips the pin step, leaving only the query and the context set.
        /// </summary>
        public PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelectionMessage(object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelection)
        {
            if (pinPosition.HasValue)
            {
                // X is widened to the nullable first tuple element, and the third element stays
                // null.
                BackReferencePins.PinPositions.Add((
                    pinPosition.Value.X,
                    pinPosition.Value.Y,
                    null));
            }

            DevelopmentMessage = "NFMK-Demo 13: Pin-Positionen im Nadelbereich und in den Steuerspalten mit Selektion (1) (dev)";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Exactly one (X, Y, null) pin entry is added, because pinPosition is required.
        /// </summary>
        public PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
            PatternElementRepetitionMessageKind.PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelection)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 13: Pin-Positionen im Nadelbereich und in den Steuerspalten mit Selektion (1) (dev)";
            Context = new(context);
            // Each query string in the list is added separately, in enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
             PatternElementRepetitionMessageKind.PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelection)
        {
            DevelopmentMessage = "NFMK-Demo 13: Pin-Positionen im Nadelbereich und in den Steuerspalten mit Selektion (1) (dev)";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are copied without checks, so null first coordinates and any ControlDataKind
            // pass through.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null tuple list clears the pin list, so the message ends construction with no
                // pins.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
