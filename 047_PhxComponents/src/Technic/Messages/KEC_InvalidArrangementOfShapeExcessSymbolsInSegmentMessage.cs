/*
 * Produces the KEC evidence message reporting a disallowed arrangement of shape-excess symbols
 * within a segment. The three constructors share the base call (KEC kind, this check's kind,
 * true), the German development text and the context wrapper. They record either one selection
 * query or a sequence of them, plus one optional pin, one mandatory pin or a sequence of pin
 * tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidArrangementOfShapeExcessSymbolsInSegmentMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// The single-query constructor; pass null for pinPosition when the finding has no cell to
        /// point at.
        /// </summary>
        public KEC_InvalidArrangementOfShapeExcessSymbolsInSegmentMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidArrangementOfShapeExcessSymbolsInSegment, true)
        {
            if (pinPosition.HasValue)
            {
                // The position is turned into an (x, y, default) tuple; for X 2, Y 5 that is (2,
                // 5, default), with no control data.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = $"Unzulässige Anordnung der Überbreite-Form-Symbole im Segment";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Every call through this form adds exactly one pin and as many queries as the sequence
        /// yields.
        /// </summary>
        public KEC_InvalidArrangementOfShapeExcessSymbolsInSegmentMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidArrangementOfShapeExcessSymbolsInSegment, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"Unzulässige Anordnung der Überbreite-Form-Symbole im Segment";

            Context = new(context);
            // Queries are appended one by one in the order the sequence yields them; duplicates
            // are added again.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins arrive as finished tuples, so a null x or a set control-data value passes straight
        /// through.
        /// </summary>
        public KEC_InvalidArrangementOfShapeExcessSymbolsInSegmentMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidArrangementOfShapeExcessSymbolsInSegment, true)
        {
            DevelopmentMessage = $"Unzulässige Anordnung der Überbreite-Form-Symbole im Segment";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin sequence leaves the pin list empty instead of raising an error.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
