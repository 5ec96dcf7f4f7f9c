namespace Phx.Components.Data.PatternData.Start
{
    /// <summary>
    /// Defines all properties of class <see cref="KwStartTypeData"/>.
    /// </summary>
    public enum KwStartTypeDataProperties
    {
        /// <summary>
        /// Gets / Sets the start element references.
        /// </summary>
        StartElementKeyOrId,

        /// <summary>
        /// The minimal height of start area in stitches.
        /// </summary>
        MinimalHeightInStitches
    }
}
