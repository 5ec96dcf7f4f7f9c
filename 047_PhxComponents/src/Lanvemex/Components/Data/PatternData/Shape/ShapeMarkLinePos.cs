namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Specifies the position of a shape mark is dependent on.
    /// </summary>
    public enum ShapeMarkLinePos
    {
        /// <summary>
        /// Apply mark at start position of shape line.
        /// </summary>
        AtStartPosition,

        /// <summary>
        /// Apply mark at end position of shape line.
        /// </summary>
        AtEndPosition
    }
}
