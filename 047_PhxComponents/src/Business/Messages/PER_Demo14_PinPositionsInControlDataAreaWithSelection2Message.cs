/*
 * Creates a PER evidence message of the Demo14 kind, whose development text marks it as a second
 * variant of pin positions with a selection. Each constructor records the caller's context, one or
 * more selection queries and pin entries on the EvidenceMessage base. A single position is stored
 * as (X, Y, null). A tuple sequence is copied unchanged, or the pin list is cleared when the
 * sequence is null. The three overloads differ only in how queries and pins are supplied.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo14_PinPositionsInControlDataAreaWithSelection2Message : EvidenceMessage
    {
        /// <summary>
        /// Takes one query and an optional position. A null position adds no pin.
        /// </summary>
        public PER_Demo14_PinPositionsInControlDataAreaWithSelection2Message(object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo14_PinPositionsInControlDataAreaWithSelection2)
        {
            if (pinPosition.HasValue)
            {
                // Example: X = 1 and Y = 6 are stored as (1, 6, null).
                BackReferencePins.PinPositions.Add((
                    pinPosition.Value.X,
                    pinPosition.Value.Y,
                    null));
            }

            DevelopmentMessage = "NFMK-Demo 14: Pin-Positionen in Nadel- und Steuerspaltenbereich mit Selektion (2) (dev)";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// A pin entry is always added here, because pinPosition is not nullable.
        /// </summary>
        public PER_Demo14_PinPositionsInControlDataAreaWithSelection2Message(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo14_PinPositionsInControlDataAreaWithSelection2)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 14: Pin-Positionen in Nadel- und Steuerspaltenbereich mit Selektion (2) (dev)";
            Context = new(context);
            // Every string in selectionQueryList becomes its own entry in SelectionQueries.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PER_Demo14_PinPositionsInControlDataAreaWithSelection2Message(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
             PatternElementRepetitionMessageKind.PER_Demo14_PinPositionsInControlDataAreaWithSelection2)
        {
            DevelopmentMessage = "NFMK-Demo 14: Pin-Positionen in Nadel- und Steuerspaltenbereich mit Selektion (2) (dev)";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null sequence adds one pin per tuple, keeping each ControlDataKind.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence clears the pin list, so the message carries no pin positions.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
