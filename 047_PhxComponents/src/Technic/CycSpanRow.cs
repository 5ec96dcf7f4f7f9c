/*
 * Groups the spans of one original row and makes them enumerable. VisualRow comes from the row
 * attributes and reads -1 when there are none, and a null span array enumerates as empty.
 * AdjustRowIsEmptyFlag marks the row as emptied by rearranging when it has spans but none of them
 * keeps this row as its destination.
 */
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    public class CycSpanRow : IEnumerable<CycSpan>
    {
        /// <summary> originalRow for this span</summary>
        public readonly CycSpan[] Spans;
        public readonly int OriginalRowIndex;

        public int VisualRow
        {
            get
            {
                return (rowAttributes?.VisualRow) ?? -1;
            }
        }
        public readonly CYCRowAttributes rowAttributes;

        public bool IsEmtpyAfterRearrange;

        public CycSpanRow(int originalRowIndex, CYCFdfInfo[] fdfInfos, CYCRowAttributes cycAttributes, CycSpan[] spans)
        {
            OriginalRowIndex = originalRowIndex;
            rowAttributes = cycAttributes;
            Spans = spans;
        }

        /// <summary>
        /// check Ke-Up-Neighbors and then build the link-structure between spans
        /// </summary>
        internal void SetRelationsFromKEs()
        {
            if (Spans != null)
            {
                foreach (var span in Spans)
                {
                    span.SetRelationsFromKEs();
                }
            }
        }

        /// <summary>
        /// Used by both GetEnumerator overloads so that foreach works even when Spans is null.
        /// </summary>
        IEnumerator<CycSpan> IterateSpans()
        {
            if (Spans == null)
            {
                yield break;
            }

            foreach (var span in Spans)
            {
                yield return span;
            }
        }

        public IEnumerator<CycSpan> GetEnumerator()
        {
            return IterateSpans();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return IterateSpans();
        }

        /// <summary>
        /// A row with no spans stays not-empty. A row whose spans all moved elsewhere becomes
        /// empty; a single span with DestinationRow equal to this row's index keeps it not-empty.
        /// </summary>
        public void AdjustRowIsEmptyFlag()
        {
            IsEmtpyAfterRearrange = false;
            if (Spans == null || Spans.Length == 0)
            {
                return;
            }
            IsEmtpyAfterRearrange = true;

            foreach (var span in this)
            {
                if (span.DestinationRow == OriginalRowIndex)
                {
                    IsEmtpyAfterRearrange = false;
                }
            }
        }
    }
}
