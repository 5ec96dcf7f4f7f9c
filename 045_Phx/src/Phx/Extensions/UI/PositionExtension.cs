using System.Windows;

using Phx.Components.Data;

namespace Phx.Extensions.UI
{
    /// <summary>
    /// An extensions class for extending <see cref="Position{int}">Position&lt;int&gt;</see> and <see cref="Position{double}">Position&lt;double&gt;</see>
    /// </summary>
    public static class PositionExtension
    {
        /// <summary>
        /// Converts to a <see cref="Point"/> from a nullable ushort <see cref="Position{ushort}"/>.
        /// </summary>
        /// <param name="source">The nullable ushort postion</param>
        public static Point ToPoint(this Position<ushort>? source)
        {
            // A null position maps to the origin, the default Point.
            if (source.HasValue)
            {
                return new Point(source.Value.X, source.Value.Y);
            }

            // Indistinguishable from a real position at 0,0.
            return new Point();
        }

        /// <summary>
        /// Converts to a <see cref="Point"/> from a nullable integer <see cref="Position{int}"/>.
        /// </summary>
        /// <param name="source">The nullable integer postion</param>
        public static Point ToPoint(this Position<int>? source)
        {
            if (source.HasValue)
            {
                return new Point(source.Value.X, source.Value.Y);
            }

            return new Point();
        }

        /// <summary>
        /// Converts to a <see cref="Point"/> from a <see cref="Position{int}"/>.
        /// </summary>
        /// <param name="source">The <see cref="Position{int}"/>.</param>
        public static Point ToPoint(this Position<int> source)
        {
            return new Point(source.X, source.Y);
        }

        /// <summary>
        /// Converts to a <see cref="Point"/> from a nullable double <see cref="Position{double}"/>.
        /// </summary>
        /// <param name="source">The nullable double postion</param>
        public static Point ToPoint(this Position<double>? source)
        {
            if (source.HasValue)
            {
                return new Point(source.Value.X, source.Value.Y);
            }

            return new Point();
        }

        /// <summary>
        /// Converts to a <see cref="Point"/> from a <see cref="Position{double}"/>.
        /// </summary>
        /// <param name="source">The <see cref="Position{double}"/>.</param>
        public static Point ToPoint(this Position<double> source)
        {
            return new Point(source.X, source.Y);
        }

        /// <summary>
        /// Converts position array of integer to point array.
        /// </summary>
        /// <param name="source">The source.</param>
        public static Point[] ToPoints(this Position<int>[] source)
        {
            if (source == null)
            {
                // Null input gives an empty array rather than null.
                return new Point[0];
            }

            var points = new Point[source.Length];
            for (int index = 0; index < source.Length; index++)
            {
                Position<int> position = source[index];
                var point = new Point(position.X, position.Y);
                points[index] = point;
            }

            return points;
        }

        /// <summary>
        /// Converts position array of double to point array.
        /// </summary>
        /// <param name="source">The source.</param>
        public static Point[] ToPoints(this Position<double>[] source)
        {
            if (source == null)
            {
                return new Point[0];
            }

            var points = new Point[source.Length];
            for (int index = 0; index < source.Length; index++)
            {
                Position<double> position = source[index];
                var point = new Point(position.X, position.Y);
                points[index] = point;
            }

            return points;
        }

        /// <summary>
        /// Extension method for int position class with internal calculation
        /// </summary>
        /// <param name="source">The source class.</param>
        /// <param name="p">The p.</param>
        public static Position<int> Addition(this Position<int> source, Position<int> p)
        {
            // source is a copy passed by value only if Position is a struct; the compound
            // assignment changes that copy, and the result is source plus p, for example (2,3)
            // plus (1,1) gives (3,4).
            return new Position<int>(source.X += p.X, source.Y += p.Y);
        }

        /// <summary>
        /// Extension method for int position class with internal calculation
        /// </summary>
        /// <param name="source">The source class.</param>
        /// <param name="p">The p.</param>
        public static Position<int> Subtract(this Position<int> source, Position<int> p)
        {
            // Same as Addition with subtraction: (5,5) minus (1,2) gives (4,3).
            return new Position<int>(source.X -= p.X, source.Y -= p.Y);
        }
    }
}
