using System;
using System.Diagnostics;
using System.Numerics;

namespace Phx.Components.Data
{
    /// <summary>
    /// A run of consecutive indices (columns, needles): <see cref="Start"/> is the first index and
    /// <see cref="Count"/> the number of indices, so the run covers Start up to Start + Count - 1.
    /// </summary>
    /// <typeparam name="T">Type of the indices (int or uint)</typeparam>
    [Serializable]
    [DebuggerDisplay("Start = {Start}, Count = {Count}")]
    public struct PhxSpan<T> : IEquatable<PhxSpan<T>> where T : struct, INumber<T>
    {
        /// <summary>
        /// The empty span: no indices, starting at 0.
        /// </summary>
        public static PhxSpan<T> Empty { get; } = new PhxSpan<T>(T.Zero, T.Zero);

        /// <summary>
        /// The span at 0 with no indices.
        /// </summary>
        public static PhxSpan<T> Zero { get; } = new PhxSpan<T>(T.Zero, T.Zero);

        /// <summary>
        /// The first index.
        /// </summary>
        public T Start;

        /// <summary>
        /// The number of indices.
        /// </summary>
        public T Count;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhxSpan{T}"/> struct.
        /// </summary>
        /// <param name="start">The first index.</param>
        /// <param name="count">The number of indices.</param>
        public PhxSpan(T start, T count)
        {
            Start = start;
            Count = count;
        }

        /// <summary>
        /// Whether <paramref name="index"/> lies in the span (Start &lt;= index &lt; Start + Count).
        /// </summary>
        public bool Contains(T index) => index >= Start && index < Start + Count;

        /// <summary>
        /// Compares two spans by start and count.
        /// </summary>
        public static bool operator ==(PhxSpan<T> first, PhxSpan<T> second) => first.Equals(second);

        /// <summary>
        /// Compares two spans by start and count.
        /// </summary>
        public static bool operator !=(PhxSpan<T> first, PhxSpan<T> second) => !first.Equals(second);

        /// <inheritdoc />
        public bool Equals(PhxSpan<T> other) => Start == other.Start && Count == other.Count;

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is PhxSpan<T> other && Equals(other);

        /// <inheritdoc />
        public override int GetHashCode() => HashCode.Combine(Start, Count);

        /// <inheritdoc />
        public override string ToString() => Start + ";" + Count;
    }
}
