using System;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Builds stitch density keys, where only the main number is set.
    /// </summary>
    public static class StitchDensityTableKeyExtension
    {

        /// <summary>
        /// Creates the key and assigns it to the instance members.
        /// </summary>
        /// <param name="key">This instance.</param>
        /// <param name="mainNumber">The main number of the key.</param>
        /// <returns>This instance.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Is thrown if the mainNumber is out of range.
        /// </exception>
        public static Key16 CreateStitchDensityKey(this Key16 key, ushort mainNumber)
        {
            // Main numbers must be 0 to 100; e.g. 100 is accepted and 101 throws.
            if (mainNumber > 100)
            {
                throw new ArgumentOutOfRangeException($"{nameof(mainNumber)} must be in range from 0 to {100}.");
            }

            key.Key = mainNumber;

            return key;
        }

    }
}
