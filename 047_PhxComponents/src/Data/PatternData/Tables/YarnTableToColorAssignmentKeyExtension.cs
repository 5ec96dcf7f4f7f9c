namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Yarn-to-color assignment keys use the color key layout, so each call forwards to
    /// ColorTableKeyExtension. Keys made here can be read with the color getters, and color keys
    /// can be read here.
    /// </summary>
    public static class YarnTableToColorAssignmentKeyExtension
    {
        /// <summary>
        /// subNumber defaults to 0, giving a key with only a main number set.
        /// </summary>
        public static Key16 CreateYarnToColorAssignmentKey(this Key16 key, ushort mainNumber, ushort subNumber = 0)
        {
            return ColorTableKeyExtension.CreateColorKey(key, mainNumber, subNumber);
        }

        /// <summary>
        /// Gets the main key number and the sub key number and assigns it to parameter <paramref name="mainNumber"/> is returned).
        /// </summary>
        /// <param name="key">This instance.</param>
        /// <param name="mainNumber">Gets the main number of the key and assigns it to the parameter.</param>
        /// <param name="subNumber">Gets the sub number of the key and assigns it to the parameter.</param>
        /// <returns>If the full key is not empty(<see cref="Key16.Empty"/>) true otherwise false.</returns>
        public static bool GetYarnToColorAssignmentMainAndSubNumber(this Key16 key, out ushort mainNumber, out ushort subNumber)
        {
            // Returns false for Key16.Empty. The out numbers come from the color key reader.
            return ColorTableKeyExtension.GetColorKeyMainAndSubNumber(key, out mainNumber, out subNumber);
        }

        /// <summary>
        /// Gets the main key number.
        /// </summary>
        /// <param name="key">This instance.</param>
        /// <returns>The main number part of the full key.</returns>
        public static ushort GetYarnToColorAssignmentMainNumber(this Key16 key)
        {
            return ColorTableKeyExtension.GetColorKeyMainNumber(key);
        }
    }
}
