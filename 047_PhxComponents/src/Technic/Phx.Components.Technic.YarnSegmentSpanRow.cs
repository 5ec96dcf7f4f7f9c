/*
 * Holds the ordered spans of one row behind an IList interface, backed by a private List that
 * receives index, insert and remove calls directly. As with YarnSegmentSpan, CreateArray
 * preallocates blank rows, Read fills them, and ReadLink resolves stored indices to them. A row's
 * spans are links into the shared span array. UpdateFullWidthInfo derives each span's full-width,
 * full-part and part-border flags from a FormSpanRow and a PartSeparationRow. Sort,
 * CalculateColorOrderHash, CompareRows and the two difference methods compare rows by color order
 * and widths.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.SequentialIO;
using Phx.Components.Technic;

namespace Phx.Components.Technic
{
    /// <summary>
    /// IsReadOnly is false, and every IList member forwards to spansOfRow without extra checks.
    /// </summary>
    public class YarnSegmentSpanRow : IList<YarnSegmentSpan>
    {
        /// <summary>
        /// Yields from the backing List. Changing the row during enumeration makes the List
        /// enumerator throw InvalidOperationException on its next step.
        /// </summary>
        public IEnumerator<YarnSegmentSpan> GetEnumerator()
        {
            foreach (YarnSegmentSpan span in spansOfRow)
            {
                yield return span;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A new row starts with no spans, full width, an empty knitOut list and no ypi flags.
        /// </summary>
        internal YarnSegmentSpanRow()
        {
            spansOfRow = new List<YarnSegmentSpan>();
            isFullWidthRow = true;
            knitOut = new LinkedList<KnitOut>();
            ypiFlags = 0;
        }

        /// <summary>
        /// Fills the row at the headerSize index of yarnSegmentSpanRows, the same way
        /// YarnSegmentSpan.Read chooses its target.
        /// </summary>
        internal void Read(TypedReader r, ImportArrays a)
        {
            int version;
            int headerSize;
            r.ReadVersionHeader(511234, out version, out headerSize);
            YarnSegmentSpanRow row = a.yarnSegmentSpanRows[headerSize];
            // Only version 1 reads anything past the header. Any other version leaves the
            // preallocated row as the constructor made it.
            if (version == 1)
            {
                int storedYpiFlags;
                r.Read(out storedYpiFlags);
                row.ypiFlags = (ColorEntry.WeftFalgs)storedYpiFlags;
                r.Read(out row.isFullWidthRow);

                row.spansOfRow = new List<YarnSegmentSpan>();
                row.isFullWidthRow = true;
                row.knitOut = new LinkedList<KnitOut>();
                row.ypiFlags = 0;

                // Each link resolves to the shared span instance at that index, so this row and
                // any other holder see the same objects.
                long linkCount = r.ReadLinkCount();
                for (long t = 0; t < linkCount; ++t)
                {
                    YarnSegmentSpan yss = YarnSegmentSpan.ReadLink(r, a)!;
                    row.spansOfRow.Add(yss);
                }
            }
        }
        internal static YarnSegmentSpanRow? ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            if (index < 0)
            {
                return null;
            }
            return a.yarnSegmentSpanRows[index];
        }
        internal static YarnSegmentSpanRow[] CreateArray(int nrOfElements)
        {
            YarnSegmentSpanRow[] arr = new YarnSegmentSpanRow[nrOfElements];
            for (int i = 0; i < arr.Length; ++i)
            {
                arr[i] = new YarnSegmentSpanRow();
            }
            return arr;
        }

        /// <summary>
        /// The table has 32 entries, so primesMask is 31 and y &amp; primesMask cycles through it;
        /// the 33rd span reuses 2. The mask reaches every entry only while the table length stays a
        /// power of two.
        /// </summary>
        private static readonly int[] primes = { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101, 103, 107, 109, 113, 127, 131 };
        private static readonly int numPrimesUsed = primes.Length;
        private static readonly int primesMask = numPrimesUsed - 1;
        private List<YarnSegmentSpan> spansOfRow;
        private bool isFullWidthRow;
        internal LinkedList<KnitOut> knitOut;
        internal ColorEntry.WeftFalgs ypiFlags;
        internal int _ObjId;

        public void Add(YarnSegmentSpan span)
        {
            this.spansOfRow.Add(span);
        }
        internal void Remove(int atPosition)
        {
            this.spansOfRow.RemoveAt(atPosition);
        }
        internal int Length
        {
            get
            {
                return this.spansOfRow.Count;
            }
        }
        public YarnSegmentSpan this[int index]
        {
            get
            {
                return this.spansOfRow[index];
            }
            set
            {
                this.spansOfRow[index] = value;
            }
        }
        /// <summary>
        /// Recomputes every span's width and part flags from scratch. Call it again after spans or
        /// form borders change, because stale flags stay until then.
        /// </summary>
        internal void UpdateFullWidthInfo(FormSpanRow formRow, PartSeparationRow partRow)
        {
            // An empty row returns here still marked full width, and none of its span flags are
            // touched.
            this.isFullWidthRow = true;

            if (Length == 0)
            {
                return;
            }
            var length = formRow.Length;

            formRow.UpdateBorders();
            int left = formRow.LeftTimes2;
            int right = formRow.RightTimes2;

            // A full-width row needs every span to reach both form borders using its Spickel
            // columns. Example: with borders 0..40, spans 0..40 and -2..42 qualify, but a span
            // 2..40 makes the row not full width.
            foreach (YarnSegmentSpan i in this.spansOfRow)
            {
                if (i.LeftColSpickel > left || i.RightColSpickel < right)
                {
                    this.isFullWidthRow = false;
                    break;
                }
            }
            // The result is written to every span, set or cleared, so flags left by an earlier
            // call don't linger.
            foreach (YarnSegmentSpan i in this.spansOfRow)
            {
                if (this.isFullWidthRow)
                {
                    i.Flags |= YarnSegmentSpan.SpanFlags.IsFullWithSpan;
                }
                else
                {
                    i.Flags &= ~YarnSegmentSpan.SpanFlags.IsFullWithSpan;
                }
            }

            // Each form span gets the part number of the last separation, in partRow order, whose
            // column minus twice ShiftLeftAmount lies at or left of the span's left column. Form
            // spans before every separation stay in part 0. Example: a separation at 20 with shift
            // 3 gives threshold 14, so a form span starting at 14 joins that part.
            int[] partArrayByIndex = new int[length];
            for (int i = 0; i < length; ++i)
            {
                FormSpan formSpan = formRow[i];
                partArrayByIndex[i] = 0;
                foreach (PartSeparation f in partRow)
                {
                    if (formSpan.LeftColTimes2 >= (f.SeparationColumneTimes2 - partRow.ShiftLeftAmount * 2))
                    {
                        partArrayByIndex[i] = f.SeparationPartNumber;
                    }
                }
            }
            int maxPartNumber = 0;
            foreach (PartSeparation f in partRow)
            {
                maxPartNumber = Math.Max(maxPartNumber, f.SeparationPartNumber);
            }
            // Both arrays are indexed by part number from 0 up to the maximum. Parts without form
            // spans keep int.MaxValue and int.MinValue, so they don't match ordinary column values
            // below.
            int[] minArray = new int[maxPartNumber + 1];
            int[] maxArray = new int[maxPartNumber + 1];

            for (int p = 0; p < maxPartNumber + 1; ++p)
            {
                minArray[p] = int.MaxValue;
                maxArray[p] = int.MinValue;

            }
            for (int i = 0; i < length; ++i)
            {
                FormSpan formSpan = formRow[i];
                int p = partArrayByIndex[i];
                // Negative part numbers are skipped because they can't index the arrays.
                if (p >= 0)
                {
                    minArray[p] = Math.Min(minArray[p], formSpan.LeftColTimes2);
                    maxArray[p] = Math.Max(maxArray[p], formSpan.RightColTimes2);
                }
            }

            // Clears the three part flags first, then sets each one if the span's Spickel edges
            // equal any part's extremes. Example: with part 0 at 0..9 and part 1 at 12..30, span
            // 12..30 gets IsFullPartSpan and both Ends flags, while span 12..20 gets only
            // EndsOnLeftBorderOfPart.
            foreach (YarnSegmentSpan span in this.spansOfRow)
            {
                span.Flags &= ~YarnSegmentSpan.SpanFlags.IsFullPartSpan;
                span.Flags &= ~YarnSegmentSpan.SpanFlags.EndsOnLeftBorderOfPart;
                span.Flags &= ~YarnSegmentSpan.SpanFlags.EndsOnRightBorderOfPart;
                for (int p = 0; p < maxPartNumber + 1; ++p)
                {
                    if (span.LeftColSpickel == minArray[p] && span.RightColSpickel == maxArray[p])
                    {
                        span.Flags |= YarnSegmentSpan.SpanFlags.IsFullPartSpan;
                    }
                    if (span.LeftColSpickel == minArray[p])
                    {
                        span.Flags |= YarnSegmentSpan.SpanFlags.EndsOnLeftBorderOfPart;
                    }
                    if (span.RightColSpickel == maxArray[p])
                    {
                        span.Flags |= YarnSegmentSpan.SpanFlags.EndsOnRightBorderOfPart;
                    }
                }
            }
        }
        /// <summary>
        /// Reflects the last UpdateFullWidthInfo call, or true for new and freshly read rows.
        /// </summary>
        internal bool IsFullWidthRow
        {
            get
            {
                return this.isFullWidthRow;
            }
        }
        public int Count
        {
            get
            {
                return Length;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Sorts ascending by left column, breaking ties by right column. Example: 4..10, 4..8,
        /// 0..2 becomes 0..2, 4..8, 4..10.
        /// </summary>
        internal void Sort()
        {
            this.spansOfRow.Sort((YarnSegmentSpan a, YarnSegmentSpan b) =>
            {
                return a.LeftColTimes2 - b.LeftColTimes2 != 0 ? a.LeftColTimes2 - b.LeftColTimes2 : a.RightColTimes2 - b.RightColTimes2;
            });
        }
        /// <summary>
        /// Computes an order-sensitive checksum: each position's prime times the span's ColorIndex,
        /// skipping null colors. Example: colors 4 then 7 give 2*4 + 3*7 = 29, and swapped they
        /// give 26. Different orders can still collide, so equal hashes don't prove equal rows.
        /// </summary>
        internal long CalculateColorOrderHash()
        {
            int l = this.spansOfRow.Count;
            long sum = 0;
            for (int y = 0; y < l; y++)
            {
                ColorEntry color = this.spansOfRow[y].Color;
                if (color != null)
                {
                    sum += YarnSegmentSpanRow.primes[y & YarnSegmentSpanRow.primesMask] * color.ColorIndex;
                }
            }
            return sum;
        }
        /// <summary>
        /// Compares rows position by position. Differing counts, or any differing Color at the same
        /// index, give Different. Matching colors with any changed column give WidthChanged, and
        /// otherwise the result is Equal. This method never returns ColorsAdded or ColorsRemoved.
        /// </summary>
        internal static YarnSegmentSpanRow.ComparsionResult CompareRows(YarnSegmentSpanRow r1, YarnSegmentSpanRow r2)
        {
            if (r1.Length != r2.Length)
            {
                return ComparsionResult.Different;
            }
            bool widthChanged = false;
            for (int i = 0; i < r1.Length; ++i)
            {
                YarnSegmentSpan s1 = r1[i];
                YarnSegmentSpan s2 = r2[i];
                var c2 = s2.Color;
                var c1 = s1.Color;
                if (c1 != c2)
                {
                    return ComparsionResult.Different;
                }

                if (s1.LeftColTimes2 != s2.LeftColTimes2 || s1.RightColTimes2 != s2.RightColTimes2)
                {
                    widthChanged = true;
                }
            }
            if (widthChanged)
            {
                return ComparsionResult.WidthChanged;
            }
            return ComparsionResult.Equal;
        }
        /// <summary>
        /// Aligns the two rows with a longest common subsequence using YarnSegmentSpan.Equals, so
        /// spans match only when the color index and both columns agree.
        /// </summary>
        internal static List<Phx.Components.Infrastructure.Algorithms.Differencer.ModificationDescription<YarnSegmentSpan>> GetDifference(YarnSegmentSpanRow r1, YarnSegmentSpanRow r2)
        {
            var lcs = new Phx.Components.Infrastructure.Algorithms.Differencer.LongestCommonSubsequence<YarnSegmentSpan>(r1, r2, (a, b) => { return a.Equals(b); });
            return lcs.GetModifications();
        }
        /// <summary>
        /// Uses the same alignment with ColorEquals, so spans match on color alone whatever their
        /// columns.
        /// </summary>
        internal static List<Phx.Components.Infrastructure.Algorithms.Differencer.ModificationDescription<YarnSegmentSpan>> GetColorDifference(YarnSegmentSpanRow r1, YarnSegmentSpanRow r2)
        {
            var lcs = new Phx.Components.Infrastructure.Algorithms.Differencer.LongestCommonSubsequence<YarnSegmentSpan>(r1, r2, (a, b) => { return a.ColorEquals(b); });
            return lcs.GetModifications();
        }

        public int IndexOf(YarnSegmentSpan item)
        {
            return this.spansOfRow.IndexOf(item);
        }

        public void Insert(int index, YarnSegmentSpan item)
        {
            this.spansOfRow.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this.spansOfRow.RemoveAt(index);
        }

        public void Clear()
        {
            this.spansOfRow.Clear();
        }

        public bool Contains(YarnSegmentSpan item)
        {

            return this.spansOfRow.Contains(item);
        }

        public void CopyTo(YarnSegmentSpan[] array, int arrayIndex)
        {
            this.spansOfRow.CopyTo(array, arrayIndex);
        }

        public bool Remove(YarnSegmentSpan item)
        {
            return this.spansOfRow.Remove(item);
        }

        /// <summary>
        /// A count mismatch is reported once and ends the check. Otherwise spans are compared
        /// pairwise by index through YarnSegmentSpan.Chk4Differences.
        /// </summary>
        internal static void Chk4Differences(YarnSegmentSpanRow yNative, YarnSegmentSpanRow yManaged, bool doThrow, ref bool identical)
        {
            if (yNative.spansOfRow.Count != yManaged.spansOfRow.Count)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
                return;
            }
            for (int i = 0; i < yNative.spansOfRow.Count; ++i)
            {
                YarnSegmentSpan.Chk4Differences(yNative[i], yManaged[i], doThrow, ref identical);
            }
        }
        public override string ToString()
        {
            return "Span Row: " + Count + " Spans";
        }
        internal enum ComparsionResult
        {
            Equal = 1,
            WidthChanged = 2,
            ColorsAdded = 3,
            ColorsRemoved = 4,
            Different = 5,
        }
    }
}
