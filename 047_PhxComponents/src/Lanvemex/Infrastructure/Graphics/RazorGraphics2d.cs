/*
 * Tagged segment intersection in BigRational arithmetic. TaggedBigRatLineSegment2d<T> adds to its
 * base an arbitrary tag object and float values at its start and end. Intersection_of_lines finds
 * where the lines through two segments cross, as the integer version does but with exact
 * BigRational values. It also reports each segment's end values interpolated linearly to that
 * point. TaggedBigRatIntersection2d is a holder of readonly fields: its constructor stores a
 * point, two ints and two floats.
 */
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
    public class TaggedBigRatIntersection2d
    {
        public readonly BigRatVector2d Pos;
        public readonly int SegId1;
        public readonly int SegId2;
        public readonly float T1;
        public readonly float T2;

        public TaggedBigRatIntersection2d(BigRatVector2d pos, int segId1, int segId2, float t1, float t2)
        {
            Pos = pos;
            SegId1 = segId1;
            SegId2 = segId2;
            T1 = t1;
            T2 = t2;
        }
    }

    public class TaggedBigRatLineSegment2d<T> : BigRatLineSegment2d
    {
        public float StartTag;
        public float EndTag;

        private T t;
        public TaggedBigRatLineSegment2d(BigRatVector2d p, BigRatVector2d q, ref int id_counter, T t, float startTag, float endTag)
            : base(p, q, ref id_counter)
        {
            this.t = t;
            this.StartTag = startTag;
            this.EndTag = endTag;
        }

        public TaggedBigRatLineSegment2d(BigRatVector2d p, BigRatVector2d q, T t, float startTag, float endTag)
            : base(p, q)
        {
            this.t = t;
            this.StartTag = startTag;
            this.EndTag = endTag;
        }


        public T Tag
        {
            get { return t; }
            set { t = value; }
        }

        /// <summary>
        /// Returns false for parallel or collinear lines, with inter set to this Start and both
        /// values 0. The crossing may lie outside either segment.
        /// </summary>
        public bool Intersection_of_lines(TaggedBigRatLineSegment2d<T> s1, out BigRatVector2d inter, out float t1, out float t2)
        {

            BigRational l = d.X * s1.d.Y;
            BigRational x, y;

            BigRational m = d.Y * s1.d.X;
            if (l == m)
            {
                inter = this.Start;
                t1 = 0.0f;
                t2 = 0.0f;
                return false;
            }
            // Each shared-endpoint case returns the exact endpoint and the stored end values of
            // the matching ends, with no interpolation.
            if (Start == s1.Start)
            {
                inter = this.Start;
                t1 = this.StartTag;
                t2 = s1.StartTag;
                return true;
            }
            if (Start == s1.End)
            {
                inter = this.Start;
                t1 = this.StartTag;
                t2 = s1.EndTag;
                return true;
            }
            if (End == s1.Start)
            {
                inter = this.End;
                t1 = this.EndTag;
                t2 = s1.StartTag;
                return true;
            }
            if (End == s1.End)
            {
                inter = this.End;
                t1 = this.EndTag;
                t2 = s1.EndTag;
                return true;
            }
            BigRational n = d.X * s1.d.Y - d.Y * s1.d.X;
            BigRational a = -X1 * Y2 + X2 * Y1;
            BigRational s = -s1.X1 * s1.Y2 + s1.X2 * s1.Y1;
            BigRational u;
            BigRational t;
            float tx, ty;
            if (Vertical())
            {
                u = X1;
            }
            else if (s1.Vertical())
            {
                u = s1.X1;
            }
            else
            {
                BigRational r = a * s1.d.X;
                BigRational f = s * d.X;
                u = (r - f) / n;
            }

            BigRational q = a * s1.d.Y;
            t = s * d.Y;
            y = (q - t) / n;
            x = u;

            // tx is the fraction from start to end, measured along x, or along y when Dx is 0.
            // Example: x runs 0 to 4, StartTag is 10, EndTag is 20 and the crossing is at x = 1,
            // so tx = 0.25 and t1 = 0.75*10 + 0.25*20 = 12.5.
            if (Vertical())
            {
                // Both parts are converted to float before dividing, so the interpolated value is
                // approximate even though the point is exact.
                tx = (float)(y - Y1) / (float)Dy;
            }
            else
            { 
                tx = (float)(x - X1) / (float)Dx;

            }
            ty = 1.0f - tx;
            t1 = (ty * this.StartTag + tx * this.EndTag);

            if (s1.Vertical())
            {
                tx = (float)(y - s1.Y1) / (float)s1.Dy;
            }
            else
            { 
                tx = (float)(x - s1.X1) / (float)s1.Dx;

            }
            ty = 1.0f - tx;
            t2 = (ty * s1.StartTag + tx * s1.EndTag);

            inter = new BigRatVector2d(x, y);
            return true;
        }
    }
}
