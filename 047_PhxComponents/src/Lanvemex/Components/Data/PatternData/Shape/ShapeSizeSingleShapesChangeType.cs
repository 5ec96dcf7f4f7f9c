namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines the change type of <see cref="SingleShapeData"/> inside a <see cref="IShapeSizeData"/>.
/// </summary>
public enum ShapeSizeSingleShapesChangeType
{
    /// <summary>
    /// A single shape was added to the size.
    /// </summary>
    Added,
    Removed,
    /// <summary>
    /// Moved reports a change of order inside the size, with no adding or removing.
    /// </summary>
    Moved
}
