/*
 * A 2D float vector with componentwise arithmetic, exact equality, lexicographic ordering and
 * length helpers. It is declared unsafe so the hash and the estimated length methods can
 * reinterpret float bits as integers through pointers. Length takes a real square root.
 * EstimatedLength and EstimatedInverseLength approximate it with integer arithmetic on the bit
 * pattern.
 */
using System;
using System.Linq;

namespace Phx.Infrastructure.Graphics
{
    public unsafe struct FloatVector2d : IComparable<FloatVector2d>, IEquatable<FloatVector2d>
    {
        public float X;
        public float Y;

        /// <summary>
        /// Componentwise, so Min((1,4),(3,2)) is (1,2), which need not equal either input.
        /// </summary>
        public static FloatVector2d Min(FloatVector2d v1, FloatVector2d v2)
        {
            return new FloatVector2d(Math.Min(v1.X, v2.X), Math.Min(v1.Y, v2.Y));
        }


        public static FloatVector2d Max(FloatVector2d v1, FloatVector2d v2)
        {
            return new FloatVector2d(Math.Max(v1.X, v2.X), Math.Max(v1.Y, v2.Y));
        }

        public static FloatVector2d operator -(FloatVector2d v)
        {
            FloatVector2d floatVector2d = new FloatVector2d();
            floatVector2d.X = -v.X;
            floatVector2d.Y = -v.Y;
            return floatVector2d;
        }

        public static FloatVector2d operator -(FloatVector2d v1, FloatVector2d v2)
        {
            FloatVector2d floatVector2d = new FloatVector2d();
            floatVector2d.X = v1.X - v2.X;
            floatVector2d.Y = v1.Y - v2.Y;
            return floatVector2d;
        }

        public static FloatVector2d operator +(FloatVector2d v1, FloatVector2d v2)
        {
            FloatVector2d floatVector2d = new FloatVector2d();
            floatVector2d.X = v1.X + v2.X;
            floatVector2d.Y = v1.Y + v2.Y;
            return floatVector2d;
        }

        public static FloatVector2d operator *(float f, FloatVector2d v)
        {
            FloatVector2d floatVector2d = new FloatVector2d();
            floatVector2d.X = f * v.X;
            floatVector2d.Y = f * v.Y;
            return floatVector2d;
        }

        public static FloatVector2d operator *(FloatVector2d v, float f)
        {
            FloatVector2d floatVector2d = new FloatVector2d();
            floatVector2d.X = f * v.X;
            floatVector2d.Y = f * v.Y;
            return floatVector2d;
        }
        public static FloatVector2d operator /(FloatVector2d v, float f)
        {
            FloatVector2d floatVector2d = new FloatVector2d();
            floatVector2d.X = v.X / f;
            floatVector2d.Y = v.Y / f;
            return floatVector2d;
        }


        public static bool operator ==(FloatVector2d v1, FloatVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(FloatVector2d v1, FloatVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }

        /// <summary>
        /// Returns false for null or any other type; otherwise it defers to ==, so NaN components
        /// never compare equal.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other == null)
                return false;

            return other is FloatVector2d && (FloatVector2d)other == this;
        }

        public bool Equals(FloatVector2d other)
        {
            return this.X == other.X && this.Y == other.Y;
        }

        public override int GetHashCode()
        {
            // fixed pins X and Y because a struct may live inside a heap object that the garbage
            // collector can move.
            fixed (float* xp = &X, yp = &Y)
            {
                // Hashes the bit patterns of X and Y, with negative zero read as zero, combined
                // by XOR, so (a, b) and (b, a) hash alike.
                float x = *xp == 0f ? 0f : *xp, y = *yp == 0f ? 0f : *yp;
                return (*(int*)&x) ^ (*(int*)&y);
            }
        }

        public override string ToString()
        {
            return "(" + X.ToString() + "," + Y.ToString() + ")";
        }


        public void Zero()
        {
            X = 0;
            Y = 0;
        }

        public FloatVector2d(float x, float y)
        {
            X = x;
            Y = y;
        }


        public FloatVector2d LeftNormal()
        {
            FloatVector2d r;
            r.X = -Y;
            r.Y = X;
            return r;
        }


        /// <summary>
        /// Returns the length of the vector. *Slow*, use for debugging only.
        /// </summary>
        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }


        /// <summary>
        /// Returns an estimated value of the Length.
        /// </summary>
        public float EstimatedLength()
        {
            // Works on the squared length v. Shifting its bit pattern right by one roughly halves
            // the exponent, which approximates a square root, and the added and subtracted
            // constants re-bias the result. For (3, 4), v = 25 and the result is about 4.98.
            float v = X * X + Y * Y;

            int i = *(int*)&v;
            i -= 1 << 23;
            i >>= 1;
            i += 1 << 29;
            i -= 38 << 13;

            return *((float*)&i);
        }


        /// <summary>
        /// Estimates 1 / sqrt(v) from the bit pattern of v, then refines it with one Newton step
        /// just before the return.
        /// </summary>
        public float EstimatedInverseLength()
        {
            float v = X * X + Y * Y;
            float xhalf = 0.5f * v;
            int i = *(int*)&v;
            i = 0x5f3759df - (i >> 1);
            float ix = *((Single*)&i);
            ix = ix * (1.5f - xhalf * ix * ix);
            return ix;
        }

        /// <summary>
        /// Orders by X, then Y. A NaN in X makes both X tests false, so Y decides.
        /// </summary>
        public int CompareTo(FloatVector2d other)
        {
            if (this.X < other.X)
                return -1;
            else if (this.X > other.X)
                return 1;
            else if (this.Y < other.Y)
                return -1;
            else if (this.Y > other.Y)
                return 1;

            // Reached for equal vectors, and also when NaN makes every test false.
            return 0;
        }
    }
}
