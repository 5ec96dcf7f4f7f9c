namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines the change type of a collection of <see cref="ISizeData"/> objects.
/// </summary>
public enum ShapeSizesChangeType
{
    /// <summary>
    /// A size was added to the collection.
    /// </summary>
    Added,
    /// <summary>
    /// A size was removed from the collection.
    /// </summary>
    Removed
}
