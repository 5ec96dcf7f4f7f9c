/*
 * Holds one CycSpanRow per original row index and works at the level of the whole pattern.
 * SetRelationsFromKEs first lets each row link its spans through element neighbours, then chains
 * spans that share an fdf in row order. Once spans have destination rows, MarkAllEmptyRows flags
 * rows that lose all their spans, and CreateRearrangedRows builds a fresh collection grouped by
 * destination. CanBeTogether checks two rows' attributes for compatibility.
 */
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    class CycSpanRows
    {
        internal CycSpanRow[] SpanRows;
        internal bool IsNPJCombineYarnCarriers;

        internal CycSpanRows(int numRows)
        {
            SpanRows = new CycSpanRow[numRows];
        }

        internal void StoreRow(CycSpanRow row)
        {
            // Rows are placed by their own OriginalRowIndex, which must lie within the array.
            SpanRows[row.OriginalRowIndex] = row;
        }

        /// <summary>
        /// check Ke-Up-Neighbors and then build the link-structure between spans
        /// </summary>
        internal void SetRelationsFromKEs()
        {
            foreach (var row in this.SpanRows)
            {
                if (row != null)
                {
                    row.SetRelationsFromKEs();
                }
            }

            // Indexed by fdf key; each slot holds the most recent span seen using that fdf, in row
            // order and then span order.
            var lastKnownSpanOnThisFdf = new CycSpan[65536];

            foreach (var row in this.SpanRows)
            {
                if (row.Spans != null)
                {
                    foreach (var span in row.Spans)
                    {
                        for (int i = 0; i < span.FdfIndex.Length; i++)
                        {
                            // Links the previous span on the same fdf as smaller than the current
                            // one, so every carrier's spans form an ordered chain.
                            if (lastKnownSpanOnThisFdf[span.FdfIndex[i]] != null && (lastKnownSpanOnThisFdf[span.FdfIndex[i]].LargerSpans.Contains(span) == false))
                            {
                                lastKnownSpanOnThisFdf[span.FdfIndex[i]].LargerSpans.Add(span);
                                span.SmalerSpans.Add(lastKnownSpanOnThisFdf[span.FdfIndex[i]]);
                            }
                            lastKnownSpanOnThisFdf[span.FdfIndex[i]] = span;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Rows that have spans start as empty, rows without spans as not empty. Then every row
        /// named as some span's destination is reset to not empty.
        /// </summary>
        public void MarkAllEmptyRows()
        {
            foreach (var row in this.SpanRows)
            {
                if (row.Spans != null && row.Spans.Length != 0)
                {
                    row.IsEmtpyAfterRearrange = true;
                }
                else
                {
                    row.IsEmtpyAfterRearrange = false;
                }
            }
            foreach (var row in this.SpanRows)
            {
                if (row.Spans != null)
                {
                    foreach (var span in row.Spans)
                    {
                        SpanRows[span.DestinationRow].IsEmtpyAfterRearrange = false;
                    }
                }
            }
        }



        /* modifies data set - parameters always > 0 */
        public void MoveRowDown(int sourceRowNumber, int destinationRowNumber)
        {
            // Nothing changes unless the source row is above the destination row.
            if (sourceRowNumber <= destinationRowNumber)
            {
                return;
            }

            CycSpanRow toSave = SpanRows[sourceRowNumber];

            // Rotates the entries: the source row moves to the destination index and the rows
            // between shift up by one index. Moving 5 to 2 on r0..r5 gives r0 r1 r5 r2 r3 r4;
            // OriginalRowIndex is not updated.
            for (int i = sourceRowNumber; i > destinationRowNumber; i--)
            {
                SpanRows[i] = SpanRows[i - 1];
            }

            SpanRows[destinationRowNumber] = toSave;
        }

        public CycSpanRows CreateRearrangedRows()
        {
            int numRows = SpanRows.Length;
            List<CycSpan>[] destRows = new List<CycSpan>[numRows];

            for (int i = 0; i < numRows; i++)
            {
                destRows[i] = new List<CycSpan>();
            }

            // Spans are grouped by DestinationRow, keeping original row order and then span order
            // within each new row.
            foreach (var row in SpanRows)
            {
                foreach (var span in row)
                {
                    destRows[span.DestinationRow].Add(span);
                }
            }

            var newRows = new CycSpanRows(SpanRows.Length);

            for (int i = 0; i < numRows; i++)
            {
                // New rows get no attributes or fdf info, so their VisualRow reads -1; rows that
                // receive no spans get an empty array.
                CycSpanRow newRow = new CycSpanRow(i, null, null, destRows[i].ToArray());
                newRows.StoreRow(newRow);
            }
            return newRows;
        }



        /// <summary>
        /// Delegates to the row attributes' IsCompatible check, passing the
        /// IsNPJCombineYarnCarriers setting.
        /// </summary>
        internal bool CanBeTogether(int r1, int r2)
        {
            var cycRow1 = SpanRows[r1];
            var cycRow2 = SpanRows[r2];
            bool togetherIsOk = cycRow1.rowAttributes.IsCompatible(IsNPJCombineYarnCarriers, cycRow2.rowAttributes);

            if (!togetherIsOk)
            {
                return false;
            }

            return true;
        }
    }
}
