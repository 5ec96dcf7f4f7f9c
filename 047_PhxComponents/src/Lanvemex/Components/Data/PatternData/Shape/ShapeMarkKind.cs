namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Specifies the kind (property) of shape mark.
    /// </summary>
    public enum ShapeMarkKind
    {
        /// <summary>
        /// Specifies that the shape mark is dependent on.
        /// </summary>
        LineDependend = 0,

        /// <summary>
        /// Specifies that the shape mark is free.
        /// </summary>
        Free = 1
    }
}
