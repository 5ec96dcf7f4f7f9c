using System;
using System.Collections.Generic;
using Phx.Components.Data;

namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Renders the drawn elements into the pixel spans of each row. This part holds the insertion of
    /// a span into the spans of one row.
    /// </summary>
    public partial class SpanRenderer
    {
        /// <summary>
        /// Inserts a span into a row's spans, which stay sorted by start and without overlaps: spans
        /// that the new one overlaps or touches are joined with it. A span without pixels adds
        /// nothing.
        /// </summary>
        public static void InsertInSpan(List<PhxSpan<int>> spans, PhxSpan<int> span)
        {
            if (span.Count <= 0)
            {
                return;
            }

            var start = span.Start;
            var end = span.Start + span.Count;

            var index = 0;
            while (index < spans.Count && spans[index].Start + spans[index].Count < start)
            {
                index++;
            }

            while (index < spans.Count && spans[index].Start <= end)
            {
                start = Math.Min(start, spans[index].Start);
                end = Math.Max(end, spans[index].Start + spans[index].Count);
                spans.RemoveAt(index);
            }

            spans.Insert(index, new PhxSpan<int>(start, end - start));
        }
    }
}
