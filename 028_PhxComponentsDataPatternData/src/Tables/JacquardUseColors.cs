namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Classifies the number of sybmols.
    /// </summary>
    public enum JacquardUseColors
    {
        /// <summary>
        /// similar
        /// </summary>
        Similar,

        /// <summary>
        /// minimum per row
        /// </summary>
        MinimumPerRow,

        /// <summary>
        /// suited
        /// </summary>
        Suited,
    }
}
