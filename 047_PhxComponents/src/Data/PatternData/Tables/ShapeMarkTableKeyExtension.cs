using System;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Only the number part Key of a Key16 is used for shape mark keys.
    /// </summary>
    public static class ShapeMarkTableKeyExtension
    {
        private const ushort MaxNumber = ushort.MaxValue;

        /// <summary>
        /// Creates the key and assigns it to the instance members.
        /// </summary>
        /// <param name="key">This instance.</param>
        /// <param name="number">The number of the key.</param>
        /// <returns>This instance.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Is thrown if the number is out of range.
        /// </exception>
        public static Key16 CreateShapeMarkKey(this Key16 key, ushort number)
        {
            if (number > MaxNumber)
            {
                throw new ArgumentOutOfRangeException($"Key main number for {TableKind.ShapeMark} must be in range from 1 to {MaxNumber}.");
            }

            // Overwrites the number of the given key and returns that key.
            key.Key = number;
            return key;
        }

        /// <summary>
        /// Gets the shape mark nummber value.
        /// </summary>
        /// <param name="key">This instance.</param>
        /// <returns>The shape mark number value.</returns>
        public static ushort GetShapeMarkNumber(this Key16 key)
        {
            return key.Key;
        }

        /// <summary>
        /// Increments the number value of the key by 1.
        /// </summary>
        /// <param name="key">This instance.</param>
        /// <returns>The incremented key.</returns>
        public static Key16 IncrementShapeMarKey(this Key16 key)
        {
            // Reads the current number before incrementing it.
            var shapeMarkNumber = GetShapeMarkNumber(key);
            // In the default unchecked context, 65535 wraps to 0 here.
            shapeMarkNumber++;
            return CreateShapeMarkKey(key, shapeMarkNumber);
        }
    }
}
