namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies a change type
/// </summary>
public enum ShapePatternElementChangeType
{
    /// <summary>
    /// A pattern element reference was added.
    /// </summary>
    Added,
    /// <summary>
    /// A pattern element reference was removed.
    /// </summary>
    Removed
}
