namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies a change type
/// </summary>
public enum RangeAttributeControlDataChangeType
{
    /// <summary>
    /// Raised when an item is added to the collection.
    /// </summary>
    Added,
    /// <summary>
    /// Raised when an item is removed from the collection.
    /// </summary>
    Removed
}
