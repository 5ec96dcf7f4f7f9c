namespace Phx.Components.Data.PatternData.Tables
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a comparer, which can be compared concerning the equality of two color table item references of type <see cref="IJacquardColorItemRef"/>.
    /// </summary>
    public class JacquardColorItemRefComparer : IEqualityComparer<IJacquardColorItemRef>
    {
        /// <summary>
        /// Equal only when both are non-null and the color key, both sort indices and the front and
        /// rear stitch length keys all match. Two nulls compare unequal.
        /// </summary>
        public bool Equals(IJacquardColorItemRef b1, IJacquardColorItemRef b2)
        {
            return b1 is not null &&
               b2 is not null &&
               b1.ColorKey.Key == b2.ColorKey.Key &&
               b1.SortIndexSequence1 == b2.SortIndexSequence1 &&
               b1.SortIndexSequence2 == b2.SortIndexSequence2 &&
               b1.StitchLengthFrontKey.Key == b2.StitchLengthFrontKey.Key &&
               b1.StitchLengthRearKey.Key == b2.StitchLengthRearKey.Key;
        }

        public int GetHashCode(IJacquardColorItemRef bx)
        {
            return bx.GetHashCode();
        }
    }
}
