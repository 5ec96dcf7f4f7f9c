using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Phx.Components.Data
{
    /// <summary>
    /// A 2-dimensional size: a width and a height.
    /// </summary>
    /// <typeparam name="T">Type that defines the unit of the size (e.g. int or double)</typeparam>
    [Serializable]
    [DebuggerDisplay("W = {Width}, H = {Height}")]
    public struct Dimension<T> : IEquatable<Dimension<T>> where T : struct
    {
        /// <summary>
        /// Empty Dimension: width and height are zero (the struct default).
        /// </summary>
        public static Dimension<T> Empty { get; } = new Dimension<T>(default(T), default(T));

        /// <summary>
        /// The width.
        /// </summary>
        public T Width;

        /// <summary>
        /// The height.
        /// </summary>
        public T Height;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dimension{T}"/> struct.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public Dimension(T width, T height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Compares two dimensions by width and height.
        /// </summary>
        public static bool operator ==(Dimension<T> first, Dimension<T> second) => first.Equals(second);

        /// <summary>
        /// Compares two dimensions by width and height.
        /// </summary>
        public static bool operator !=(Dimension<T> first, Dimension<T> second) => !first.Equals(second);

        /// <summary>
        /// Convert from string into Dimension.
        /// </summary>
        /// <param name="text"> String in format [T];[T] (width;height), as written by <see cref="ToString"/>. </param>
        public static Dimension<T> Parse(string text)
        {
            string[] values = text.Split(';');
            return new Dimension<T>(Position<T>.ParseValue(values[0]), Position<T>.ParseValue(values[1]));
        }

        /// <summary>
        /// Parse string to create a Dimension.
        /// </summary>
        /// <param name="text"> String in format [T];[T]. </param>
        /// <param name="dimension"> The parsed dimension, or <see cref="Empty"/> when the text is not one. </param>
        public static bool TryParse(string text, out Dimension<T> dimension)
        {
            try
            {
                dimension = Parse(text);
                return true;
            }
            catch
            {
                dimension = Empty;
                return false;
            }
        }

        /// <inheritdoc />
        public bool Equals(Dimension<T> other)
        {
            return EqualityComparer<T>.Default.Equals(Width, other.Width) && EqualityComparer<T>.Default.Equals(Height, other.Height);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is Dimension<T> other && Equals(other);

        /// <inheritdoc />
        public override int GetHashCode() => HashCode.Combine(Width, Height);

        /// <summary>
        /// Convert Dimension to text in the format width;height, numbers in the invariant culture.
        /// </summary>
        public override string ToString() => Position<T>.FormatValue(Width) + ";" + Position<T>.FormatValue(Height);
    }
}
