/*
 * Holds a point with exact rational coordinates and compares it with rational points and with
 * integer vectors in one order: by X first, with Y only breaking ties. The mixed operators and the
 * implicit conversion from IntVector2d let integer points be tested against rational ones, and
 * CompareTo gives the same order for sorting.
 */
using System;
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
    /// <summary>
    /// Two-dimensional vector with exact rational coordinates, ordered by X and then Y; the
    /// <see cref="Rational"/> twin of <see cref="BigRatVector2d"/>.
    /// </summary>
    public struct RatVector2d : IComparable<RatVector2d>
    {
        public Rational X;
        public Rational Y;

        public RatVector2d(Rational x, Rational y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(RatVector2d v1, RatVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(RatVector2d v1, RatVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }

        public static bool operator ==(RatVector2d v1, IntVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(RatVector2d v1, IntVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }

        public static bool operator ==(IntVector2d v1, RatVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(IntVector2d v1, RatVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }

        /// <summary>
        /// True when v1 comes before v2 in X-then-Y order: for v1 (1,5) and v2 (1,6) the X parts
        /// tie, so 6 &gt; 5 decides and the result is true.
        /// </summary>
        public static bool operator <(IntVector2d v1, RatVector2d v2)
        {
            return v2.X > v1.X || (v2.X == v1.X && v2.Y > v1.Y);
        }

        public static bool operator >(IntVector2d v1, RatVector2d v2)
        {
            return v2.X < v1.X || (v2.X == v1.X && v2.Y < v1.Y);
        }

        public static implicit operator RatVector2d(IntVector2d v)
        {
            return new RatVector2d(v.X, v.Y);
        }

        public override bool Equals(object obj)
        {
            // Only a boxed RatVector2d can match; a boxed IntVector2d gives false even where the
            // mixed == would give true.
            return obj is RatVector2d other && this == other;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return "(" + X.ToString() + ", " + Y.ToString() + ")";
        }

        public int CompareTo(RatVector2d other)
        {
            // A nonzero X comparison decides alone; Y is compared only when X ties, the same order
            // the < and > operators use.
            int compX = Rational.Compare(this.X, other.X);
            return compX != 0 ? compX : Rational.Compare(this.Y, other.Y);
        }
    }
}
