namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies a change type
/// </summary>
public enum RangeAttributeItemsChangeType
{
    /// <summary>
    /// An item has been added to the range attribute items.
    /// </summary>
    Added,
    /// <summary>
    /// An item has been removed from the range attribute items.
    /// </summary>
    Removed
}
