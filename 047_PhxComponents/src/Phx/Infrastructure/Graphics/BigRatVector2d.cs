/*
 * A 2D vector of exact rationals with componentwise arithmetic, equality and a lexicographic order
 * that compares X first and uses Y only on ties. Overloads compare it with IntVector2d in either
 * operand order. An explicit conversion lifts an IntVector2d into rational components. CompareTo
 * follows the same X-then-Y order as < and >, so sorting agrees with them.
 */
using System;
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
    public struct BigRatVector2d : IComparable<BigRatVector2d>
    {
        public BigRational X;
        public BigRational Y;

        public static BigRatVector2d operator -(BigRatVector2d v)
        {
            BigRatVector2d bigRatVector2d = new BigRatVector2d();
            bigRatVector2d.X = -v.X;
            bigRatVector2d.Y = -v.Y;
            return bigRatVector2d;
        }


        /// <summary>
        /// Componentwise difference; BigRatLineSegment2d uses it for its direction vector.
        /// </summary>
        public static BigRatVector2d operator -(BigRatVector2d v1, BigRatVector2d v2)
        {
            BigRatVector2d bigRatVector2d = new BigRatVector2d();
            bigRatVector2d.X = v1.X - v2.X;
            bigRatVector2d.Y = v1.Y - v2.Y;
            return bigRatVector2d;
        }

        public static BigRatVector2d operator +(BigRatVector2d v1, BigRatVector2d v2)
        {
            BigRatVector2d bigRatVector2d = new BigRatVector2d();
            bigRatVector2d.X = v1.X + v2.X;
            bigRatVector2d.Y = v1.Y + v2.Y;
            return bigRatVector2d;
        }

        /// <summary>
        /// Both scalar overloads scale each component, so f * v and v * f give the same result.
        /// </summary>
        public static BigRatVector2d operator *(BigRational f, BigRatVector2d v)
        {
            BigRatVector2d bigRatVector2d = new BigRatVector2d();
            bigRatVector2d.X = f * v.X;
            bigRatVector2d.Y = f * v.Y;
            return bigRatVector2d;
        }

        public static BigRatVector2d operator *(BigRatVector2d v, BigRational f)
        {
            BigRatVector2d bigRatVector2d = new BigRatVector2d();
            bigRatVector2d.X = f * v.X;
            bigRatVector2d.Y = f * v.Y;
            return bigRatVector2d;
        }
        public static BigRatVector2d operator /(BigRatVector2d v, BigRational f)
        {
            BigRatVector2d bigRatVector2d = new BigRatVector2d();
            bigRatVector2d.X = v.X / f;
            bigRatVector2d.Y = v.Y / f;
            return bigRatVector2d;
        }


        /// <summary>
        /// Exact componentwise equality; BigRatLineSegment2d relies on it to detect shared end
        /// points.
        /// </summary>
        public static bool operator ==(BigRatVector2d v1, BigRatVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(BigRatVector2d v1, BigRatVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }


        /// <summary>
        /// Mixed comparisons with IntVector2d match component by component, so a rational point
        /// with integral coordinates equals the corresponding integer point.
        /// </summary>
        public static bool operator ==(BigRatVector2d v1, IntVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(BigRatVector2d v1, IntVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }

        public static bool operator ==(IntVector2d v1, BigRatVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(IntVector2d v1, BigRatVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }

        /// <summary>
        /// (1, 5) &lt; (2, 0) because X decides, and (1, 2) &lt; (1, 3) because Y breaks the tie in
        /// X. Neither &lt; nor &gt; holds for equal vectors.
        /// </summary>
        public static bool operator <(BigRatVector2d v1, BigRatVector2d v2)
        {
            return v1.X < v2.X || (v1.X == v2.X && v1.Y < v2.Y);
        }

        public static bool operator >(BigRatVector2d v1, BigRatVector2d v2)
        {
            return v1.X > v2.X || (v1.X == v2.X && v1.Y > v2.Y);
        }

        public static bool operator <(IntVector2d v1, BigRatVector2d v2)
        {
            return v1.X < v2.X || (v1.X == v2.X && v1.Y < v2.Y);
        }

        public static bool operator >(IntVector2d v1, BigRatVector2d v2)
        {
            return v1.X > v2.X || (v1.X == v2.X && v1.Y > v2.Y);
        }

        public static bool operator <(BigRatVector2d v1, IntVector2d v2)
        {
            return v1.X < v2.X || (v1.X == v2.X && v1.Y < v2.Y);
        }

        public static bool operator >(BigRatVector2d v1, IntVector2d v2)
        {
            return v1.X > v2.X || (v1.X == v2.X && v1.Y > v2.Y);
        }

        /// <summary>
        /// Builds a new vector by casting each integer component to BigRational.
        /// </summary>
        public static explicit operator BigRatVector2d(IntVector2d v)
        {
            return new BigRatVector2d((BigRational)v.X, (BigRational)v.Y);
        }


        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + X.ToString() + ", " + Y.ToString() + ")";
        }


        /// <summary>
        /// Sets both components to default(BigRational); Y is copied from the already reset X.
        /// </summary>
        public void Zero()
        {
            X = default(BigRational);
            Y = X;
        }

        public BigRatVector2d(BigRational x, BigRational y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Rotates a quarter turn counterclockwise: (x, y) becomes (-y, x), so (1, 0) gives (0, 1).
        /// </summary>
        public BigRatVector2d LeftNormal()
        {
            BigRatVector2d r;
            r.X = -Y;
            r.Y = X;
            return r;
        }


        /// <summary>
        /// Returns BigRational.Compare's result for X, falling back to Y only when the X values
        /// compare equal.
        /// </summary>
        public int CompareTo(BigRatVector2d other)
        {
            var compX = BigRational.Compare(this.X, other.X);
            if (compX != 0)
            {
                return compX;
            }
            else
            {
                return BigRational.Compare(this.Y, other.Y);
            }

        }
    }
}
