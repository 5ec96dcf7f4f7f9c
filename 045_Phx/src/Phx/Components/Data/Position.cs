using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Phx.Components.Data
{
    /// <summary>
    /// A 2-dimensional position (a column/row index, a needle/row pair or a point in cm).
    /// </summary>
    /// <typeparam name="T">Type of the coordinates (e.g. int, uint, double or an enum like KwLayer)</typeparam>
    [Serializable]
    [DebuggerDisplay("X = {X}, Y = {Y}")]
    public struct Position<T> : IEquatable<Position<T>> where T : struct
    {
        /// <summary>
        /// The empty position (0, 0), as Dimension&lt;T&gt;.Empty: callers start offsets and
        /// accumulated deltas from it and add it to positions (RepetitionUnit, the scale tools'
        /// default offset, hotspot offsets), besides marking "not found".
        /// </summary>
        public static Position<T> Empty { get; } = default(Position<T>);

        /// <summary>
        /// The x-coordinate (column).
        /// </summary>
        public T X;

        /// <summary>
        /// The y-coordinate (row).
        /// </summary>
        public T Y;

        /// <summary>
        /// Initializes a new instance of the <see cref="Position{T}"/> struct.
        /// </summary>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        public Position(T x, T y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets the distance of this point to the vertical axis turned by <paramref name="angle"/>
        /// degrees around the origin: the x-coordinate of the point rotated by -angle. At angle 0
        /// this is X.
        /// </summary>
        /// <param name="angle">The rotation angle in degrees.</param>
        public double GetAngledDistanceToVerticalAxis(double angle)
        {
            double rad = Math.PI * angle / 180.0d;
            return (ToDouble(X) * Math.Cos(rad)) + (ToDouble(Y) * Math.Sin(rad));
        }

        /// <summary>
        /// Gets the distance of this point to the horizontal axis turned by <paramref name="angle"/>
        /// degrees around the origin: the y-coordinate of the point rotated by -angle. At angle 0
        /// this is Y.
        /// </summary>
        /// <param name="angle">The rotation angle in degrees.</param>
        public double GetAngledDistanceToHorizontalAxis(double angle)
        {
            double rad = Math.PI * angle / 180.0d;
            return (ToDouble(Y) * Math.Cos(rad)) - (ToDouble(X) * Math.Sin(rad));
        }

        /// <summary>
        /// Compares two positions by their coordinates.
        /// </summary>
        public static bool operator ==(Position<T> first, Position<T> second) => first.Equals(second);

        /// <summary>
        /// Compares two positions by their coordinates.
        /// </summary>
        public static bool operator !=(Position<T> first, Position<T> second) => !first.Equals(second);

        /// <summary>
        /// Convert from string into Position.
        /// </summary>
        /// <param name="text"> String in format [T];[T], as written by <see cref="ToString"/>. </param>
        public static Position<T> Parse(string text)
        {
            // Fewer than two parts throws IndexOutOfRangeException; parts after the second are ignored.
            string[] values = text.Split(';');
            return new Position<T>(ParseValue(values[0]), ParseValue(values[1]));
        }

        /// <summary>
        /// Parse string to create a Position.
        /// </summary>
        /// <param name="text"> String in format [T];[T]. </param>
        /// <param name="position"> The parsed position, or <see cref="Empty"/> when the text is not one. </param>
        public static bool TryParse(string text, out Position<T> position)
        {
            try
            {
                position = Parse(text);
                return true;
            }
            catch
            {
                position = Empty;
                return false;
            }
        }

        /// <inheritdoc />
        public bool Equals(Position<T> other)
        {
            return EqualityComparer<T>.Default.Equals(X, other.X) && EqualityComparer<T>.Default.Equals(Y, other.Y);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is Position<T> other && Equals(other);

        /// <inheritdoc />
        public override int GetHashCode() => HashCode.Combine(X, Y);

        /// <summary>
        /// Convert Position to text in the format x;y, numbers in the invariant culture.
        /// </summary>
        public override string ToString() => FormatValue(X) + ";" + FormatValue(Y);

        internal static string FormatValue(T value)
        {
            return value is IFormattable formattable && !typeof(T).IsEnum
                ? formattable.ToString(null, CultureInfo.InvariantCulture)
                : value.ToString();
        }

        internal static T ParseValue(string text)
        {
            Type type = typeof(T);
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, text);
            }

            // The same styles as CartesianRectangle: no whitespace or thousands separators, '.' as
            // the decimal point.
            NumberStyles numberStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;
            return (T)type.InvokeMember(nameof(Double.Parse), BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, null, new object[] { text, numberStyle, CultureInfo.InvariantCulture });
        }

        private static double ToDouble(T value) => Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }
}
