using System;
using System.Globalization;
using System.Numerics;

namespace Phx.Components.Data
{
    /// <summary>
    /// A closed range of indices or values: both <see cref="From"/> and <see cref="To"/> belong to
    /// it (the visual row ranges of a state, the x range of a raster matrix, the row ranges of a
    /// shape attribute). A value type, so a range held in a field widens in place.
    /// </summary>
    /// <typeparam name="T">Type of the bounds (int, long, ushort ...)</typeparam>
    public struct Range<T> : IEquatable<Range<T>> where T : struct, INumber<T>
    {
        /// <summary>
        /// The empty range: both bounds zero, the same as the struct default.
        /// </summary>
        public static Range<T> Empty { get; } = default;

        /// <summary>
        /// The first value of the range.
        /// </summary>
        public T From;

        /// <summary>
        /// The last value of the range (inclusive).
        /// </summary>
        public T To;

        public Range(T from, T to)
        {
            From = from;
            To = to;
        }

        /// <summary>
        /// Reads a range written by <see cref="ToString"/> ("From;To", invariant digits).
        /// </summary>
        public static bool TryParse(string text, out Range<T> range)
        {
            range = default;
            if (string.IsNullOrEmpty(text))
                return false;
            string[] parts = text.Split(';');
            if (parts.Length != 2
                || !T.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out T from)
                || !T.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out T to))
                return false;
            range = new Range<T>(from, to);
            return true;
        }

        public bool Equals(Range<T> other) => From == other.From && To == other.To;

        public override bool Equals(object obj) => obj is Range<T> other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(From, To);

        public static bool operator ==(Range<T> first, Range<T> second) => first.Equals(second);

        public static bool operator !=(Range<T> first, Range<T> second) => !first.Equals(second);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0};{1}", From, To);
    }
}
