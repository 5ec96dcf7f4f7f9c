/*
 * Collects the YCSpan entries of one row and folds them into one carrier range for the row. Spans
 * are appended with Add, and UpdateBorders must then be called to recompute the outer needles,
 * their offsets, the clamp positions and the direction-dependent DeziNic ranges. GetYCRange and
 * GetYCRangeInDeziNic return only what the last UpdateBorders stored. Before any UpdateBorders,
 * the needles hold int.MaxValue/int.MinValue and the offsets and clamps hold 0.
 */
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    /// <summary>
    /// YC spans describe the carrier areas which are used in one row. 
    /// </summary>
    internal class YCSpanRow : IEnumerable<YCSpan>
    {
        /// <summary>
        /// Kept in insertion order, which the enumerator and the indexer both reflect.
        /// </summary>
        private List<YCSpan> spansOfRow;
        private int leftNeedle;
        private int rightNeedle;

        // Sintral can have offsets to the yarn carrier.
        private short offsetPosLeftDeziNic, offsetPosRightDeziNic, ydOptimizeLeftDeziNic, ydOptimizeRightDeziNic;

        /// <summary>
        /// int.MaxValue on the left and int.MinValue on the right mean "no clamp", matching
        /// YCSpan's own defaults.
        /// </summary>
        private int leftYCClampNic32;
        private int rightYCClampNic32;

        private double knittingToTheLeftleftPosDeziNic, knittingToTheLeftRightPosDeziNic, knittingToTheRightLeftPosDeziNic, knittingToTheRightRightPosDeziNic;

        public override string ToString()
        {
            // The left needle can exceed the right only while the sentinels remain, that is, when
            // no span has been folded in.
            if (leftNeedle <= rightNeedle)
                return "(" + leftNeedle.ToString() + "..." + rightNeedle.ToString() + ")";

            return "Empty";
        }

        /// <summary>
        /// Iterates the live list, so calling Add during enumeration makes the List enumerator
        /// throw InvalidOperationException.
        /// </summary>
        public IEnumerator<YCSpan> GetEnumerator()
        {
            foreach (var item in spansOfRow)
            {
                yield return item;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal YCSpanRow()
        {
            spansOfRow = new List<YCSpan>();
            leftNeedle = int.MaxValue;
            rightNeedle = int.MinValue;
        }

        /// <summary>
        /// Does not touch the stored borders; call UpdateBorders afterwards.
        /// </summary>
        internal void Add(YCSpan span)
        {
            spansOfRow.Add(span);
        }

        internal int Length
        {
            get { return spansOfRow.Count; }
        }

        internal YCSpan this[int index]
        {
            get
            {
                return spansOfRow[index];
            }
        }

        /// <summary>
        /// Resets every aggregate to its sentinel, then folds in each span, so an empty row keeps
        /// the sentinels.
        /// </summary>
        internal void UpdateBorders()
        {
            this.leftNeedle = int.MaxValue;
            this.rightNeedle = int.MinValue;

            this.leftYCClampNic32 = int.MaxValue;
            this.rightYCClampNic32 = int.MinValue;

            this.knittingToTheLeftleftPosDeziNic = double.MaxValue;
            this.knittingToTheLeftRightPosDeziNic = double.MinValue;
            this.knittingToTheRightLeftPosDeziNic = double.MaxValue;
            this.knittingToTheRightRightPosDeziNic = double.MinValue;

            foreach (var item in spansOfRow)
            {
                // Offsets follow the span that defines the outer needle, and ties keep the larger
                // value. For spans (10, offset 5), (10, offset 8) and (20, offset 1), the result
                // is left needle 10 with offset 8; a later span with a smaller LeftCol replaces
                // the offsets outright.
                if (item.LeftCol < leftNeedle)
                {
                    leftNeedle = item.LeftCol;
                    offsetPosLeftDeziNic = item.offsetPosLeftDeziNic;
                    ydOptimizeLeftDeziNic = item.ydOptimizeLeftDeziNic;
                }
                else if (item.LeftCol == leftNeedle)
                {
                    offsetPosLeftDeziNic = System.Math.Max(offsetPosLeftDeziNic, item.offsetPosLeftDeziNic);
                    ydOptimizeLeftDeziNic = System.Math.Max(ydOptimizeLeftDeziNic, item.ydOptimizeLeftDeziNic);
                }
                // Mirrors the left side using the largest RightCol.
                if (item.RightCol > rightNeedle)
                {
                    rightNeedle = item.RightCol;
                    offsetPosRightDeziNic = item.offsetPosRightDeziNic;
                    ydOptimizeRightDeziNic = item.ydOptimizeRightDeziNic;
                }
                else if (item.RightCol == rightNeedle)
                {
                    offsetPosRightDeziNic = (short)System.Math.Max(offsetPosRightDeziNic, item.offsetPosRightDeziNic);
                    ydOptimizeRightDeziNic = (short)System.Math.Max(ydOptimizeRightDeziNic, item.ydOptimizeRightDeziNic);
                }

                // A span without a clamp holds the sentinels, so it cannot change the row's clamp
                // unless every span lacks one.
                leftYCClampNic32 = (int)System.Math.Min(leftYCClampNic32, item.leftYCClampNic32);
                rightYCClampNic32 = (int)System.Math.Max(rightYCClampNic32, item.rightYCClampNic32);

                // Keeps the widest envelope per direction; a span built without machine info holds
                // 0 here, and that 0 takes part in the min and max.
                knittingToTheLeftleftPosDeziNic = System.Math.Min(knittingToTheLeftleftPosDeziNic, item.knittingToTheLeftleftPosDeziNic);
                knittingToTheLeftRightPosDeziNic = System.Math.Max(knittingToTheLeftRightPosDeziNic, item.knittingToTheLeftRightPosDeziNic);
                knittingToTheRightLeftPosDeziNic = System.Math.Min(knittingToTheRightLeftPosDeziNic, item.knittingToTheRightLeftPosDeziNic);
                knittingToTheRightRightPosDeziNic = System.Math.Max(knittingToTheRightRightPosDeziNic, item.knittingToTheRightRightPosDeziNic);
            }
        }

        /// <summary>
        /// Widens the short offsets to int; all values are from the last UpdateBorders.
        /// </summary>
        internal void GetYCRange(out int left, out int right, out int leftOffsetPosDeciNic, out int rightOffsetPosDeciNic, out int ydOptimizeLeftDeziNic, out int ydOptimizeRightDeziNic, out int leftYCClampNic32, out int rightYCClampNic32)
        {
            left = leftNeedle;
            right = rightNeedle;
            leftOffsetPosDeciNic = offsetPosLeftDeziNic;
            rightOffsetPosDeciNic = offsetPosRightDeziNic;
            ydOptimizeLeftDeziNic = this.ydOptimizeLeftDeziNic;
            ydOptimizeRightDeziNic = this.ydOptimizeRightDeziNic;

            leftYCClampNic32 = this.leftYCClampNic32;
            rightYCClampNic32 = this.rightYCClampNic32;
        }

        /// <summary>
        /// Returns double.MaxValue/double.MinValue pairs when the last UpdateBorders saw no spans.
        /// </summary>
        internal void GetYCRangeInDeziNic(out double knittingToTheLeftleftPosDeziNic, out double knittingToTheLeftRightPosDeziNic, out double knittingToTheRightLeftPosDeziNic, out double knittingToTheRightRightPosDeziNic)
        {
            knittingToTheLeftleftPosDeziNic = this.knittingToTheLeftleftPosDeziNic;
            knittingToTheLeftRightPosDeziNic = this.knittingToTheLeftRightPosDeziNic;
            knittingToTheRightLeftPosDeziNic = this.knittingToTheRightLeftPosDeziNic;
            knittingToTheRightRightPosDeziNic = this.knittingToTheRightRightPosDeziNic;
        }
    }
}
