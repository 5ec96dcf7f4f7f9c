using System;

namespace Phx.Infrastructure.Graphics
{
    /// <summary>
    /// Three-dimensional vector of floats; the 3d twin of <see cref="FloatVector2d"/>.
    /// </summary>
    public struct FloatVector3d : IEquatable<FloatVector3d>
    {
        public float X;
        public float Y;
        public float Z;

        public FloatVector3d(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static FloatVector3d operator -(FloatVector3d v)
        {
            return new FloatVector3d(-v.X, -v.Y, -v.Z);
        }

        public static FloatVector3d operator -(FloatVector3d v1, FloatVector3d v2)
        {
            return new FloatVector3d(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
        }

        public static FloatVector3d operator +(FloatVector3d v1, FloatVector3d v2)
        {
            return new FloatVector3d(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
        }

        public static FloatVector3d operator *(float f, FloatVector3d v)
        {
            return new FloatVector3d(f * v.X, f * v.Y, f * v.Z);
        }

        public static FloatVector3d operator *(FloatVector3d v, float f)
        {
            return new FloatVector3d(f * v.X, f * v.Y, f * v.Z);
        }

        public static FloatVector3d operator /(FloatVector3d v, float f)
        {
            return new FloatVector3d(v.X / f, v.Y / f, v.Z / f);
        }

        public static bool operator ==(FloatVector3d v1, FloatVector3d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y && v1.Z == v2.Z;
        }

        public static bool operator !=(FloatVector3d v1, FloatVector3d v2)
        {
            return !(v1 == v2);
        }

        /// <summary>
        /// The smaller coordinate of the two vectors on each axis (the low corner of their box).
        /// </summary>
        public static FloatVector3d Min(FloatVector3d v1, FloatVector3d v2)
        {
            return new FloatVector3d(Math.Min(v1.X, v2.X), Math.Min(v1.Y, v2.Y), Math.Min(v1.Z, v2.Z));
        }

        /// <summary>
        /// The larger coordinate of the two vectors on each axis (the high corner of their box).
        /// </summary>
        public static FloatVector3d Max(FloatVector3d v1, FloatVector3d v2)
        {
            return new FloatVector3d(Math.Max(v1.X, v2.X), Math.Max(v1.Y, v2.Y), Math.Max(v1.Z, v2.Z));
        }

        public override bool Equals(object other)
        {
            return other is FloatVector3d v && v == this;
        }

        public bool Equals(FloatVector3d other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }

        public override string ToString()
        {
            return "(" + X.ToString() + "," + Y.ToString() + "," + Z.ToString() + ")";
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Estimates the length like <see cref="FloatVector2d.EstimatedLength"/>: the square root
        /// approximated by halving the exponent in the bit pattern of the squared length.
        /// </summary>
        public float EstimatedLength()
        {
            float v = X * X + Y * Y + Z * Z;
            int i = BitConverter.SingleToInt32Bits(v);
            i -= 1 << 23;
            i >>= 1;
            i += 1 << 29;
            i -= 38 << 13;
            return BitConverter.Int32BitsToSingle(i);
        }

        /// <summary>
        /// Estimates 1 / Length like <see cref="FloatVector2d.EstimatedInverseLength"/>: an integer
        /// guess from the bit pattern of the squared length, then one Newton step.
        /// </summary>
        public float EstimatedInverseLength()
        {
            float v = X * X + Y * Y + Z * Z;
            float xhalf = 0.5f * v;
            int i = BitConverter.SingleToInt32Bits(v);
            i = 0x5f3759df - (i >> 1);
            float ix = BitConverter.Int32BitsToSingle(i);
            ix = ix * (1.5f - xhalf * ix * ix);
            return ix;
        }
    }
}
