/*
 * Vector paired with a repeat count and compared as a value. Equality needs both coordinates and
 * the count to match, and Equals returns false for null or any other type. The hash combines the
 * vector's hash with the count, so equal values hash equally.
 */
namespace Phx.Infrastructure.Graphics
{
    public struct RepeatedIntVector2d
    {
        public IntVector2d Vector;

        public int RepeatCount;

        public RepeatedIntVector2d(IntVector2d vector, int repeatCount)
        {
            Vector = vector;
            RepeatCount = repeatCount;
        }
        public override string ToString()
        {
            return RepeatCount.ToString() + "*" + Vector.ToString();
        }

        public static bool operator ==(RepeatedIntVector2d v1, RepeatedIntVector2d v2)
        {
            return v1.Vector.X == v2.Vector.X && v1.Vector.Y == v2.Vector.Y && v1.RepeatCount == v2.RepeatCount;
        }
        public static bool operator !=(RepeatedIntVector2d v1, RepeatedIntVector2d v2)
        {
            return v1.Vector.X != v2.Vector.X || v1.Vector.Y != v2.Vector.Y || v1.RepeatCount != v2.RepeatCount;
        }
        public override bool Equals(object obj)
        {
            if (!(obj is RepeatedIntVector2d)) return false;
            return (RepeatedIntVector2d)obj == this;
        }
        public override int GetHashCode()
        {
            return Vector.GetHashCode() * 7 + RepeatCount;
        }
    }

}
