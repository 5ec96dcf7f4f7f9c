namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Identifies on which point of the line it should be oriented with the next line.
/// </summary>
public enum ShapeLineReference
{
    /// <summary>
    /// Specifies that the line is referenced starting from its start point.
    /// </summary>
    StartOfLine,

    /// <summary>
    /// Specifies that the line is referenced starting from its end point.
    /// </summary>
    EndOfLine
}
