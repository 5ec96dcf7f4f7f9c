/*
 * Constructs a PER evidence message marked with the Demo12 kind, for pin positions in the
 * control-data area with a selection. Every overload sets the development text, wraps the context
 * object through Context, and records selection queries. Every overload also adds pins: at most
 * one from a position, or any number from tuples. The position overloads store (X, Y, null), and
 * the tuple overload keeps each tuple's ControlDataKind. A null tuple sequence results in an empty
 * pin list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo12_PinPositionsInControlDataAreaWithSelectionMessage : EvidenceMessage
    {
        /// <summary>
        /// Accepts a single query. The position is optional and, when null, adds no pin.
        /// </summary>
        public PER_Demo12_PinPositionsInControlDataAreaWithSelectionMessage(object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo12_PinPositionsInControlDataAreaWithSelection)
        {
            if (pinPosition.HasValue)
            {
                // Example: X = 9 and Y = 4 become the pin entry (9, 4, null).
                BackReferencePins.PinPositions.Add((
                    pinPosition.Value.X,
                    pinPosition.Value.Y,
                    null));
            }

            DevelopmentMessage = "NFMK-Demo 12: Pin-Positionen in den Steuerspalten mit Selektion (dev)";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The non-nullable position guarantees one pin entry for this overload.
        /// </summary>
        public PER_Demo12_PinPositionsInControlDataAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
            PatternElementRepetitionMessageKind.PER_Demo12_PinPositionsInControlDataAreaWithSelection)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 12: Pin-Positionen in den Steuerspalten mit Selektion (dev)";
            Context = new(context);
            // Queries are appended one at a time, in the order the list yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PER_Demo12_PinPositionsInControlDataAreaWithSelectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
            PatternElementRepetitionMessageKind.PER_Demo12_PinPositionsInControlDataAreaWithSelection)
        {
            DevelopmentMessage = "NFMK-Demo 12: Pin-Positionen in den Steuerspalten mit Selektion (dev)";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Each supplied tuple is added as it is, whether its first element or its
            // ControlDataKind is null or set.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With a null sequence, any pin entries already present are removed.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
