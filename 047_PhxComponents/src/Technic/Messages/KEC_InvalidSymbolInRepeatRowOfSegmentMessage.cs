/*
 * Builds the KEC evidence message for a symbol that is not allowed in the repeat row of a segment.
 * The three constructors pass the same kind pair and true to the base and set the same German
 * development text and context wrapper. They record one query or a sequence of queries, with an
 * optional pin, one required pin or a list of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidSymbolInRepeatRowOfSegmentMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition means no pin is recorded, while the one query is always added.
        /// </summary>
        public KEC_InvalidSymbolInRepeatRowOfSegmentMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatRowOfSegment, true)
        {
            if (pinPosition.HasValue)
            {
                // The position is reduced to its X and Y and control data is left at its default,
                // giving for example (3, 8, default) for X 3, Y 8.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = $"Unzulässiges Symbol in Wiederholreihe eines Segments";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always adds exactly one pin, plus one query for each item in the sequence.
        /// </summary>
        public KEC_InvalidSymbolInRepeatRowOfSegmentMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatRowOfSegment, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"Unzulässiges Symbol in Wiederholreihe eines Segments";

            Context = new(context);
            // Queries are appended in the order the sequence yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Prebuilt tuples keep a null x or a set control-data value unchanged.
        /// </summary>
        public KEC_InvalidSymbolInRepeatRowOfSegmentMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatRowOfSegment, true)
        {
            DevelopmentMessage = $"Unzulässiges Symbol in Wiederholreihe eines Segments";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // When pinPositions is null the pin list is cleared, not filled.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
