namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies a change type of the shape elements of a single shape.
/// </summary>
public enum SingleShapeShapeElementsChangeType
{
    /// <summary>
    /// Reported together with the affected shape element.
    /// </summary>
    Added,
    /// <summary>
    /// Removal from the base slot or from the additional elements.
    /// </summary>
    Removed
}
