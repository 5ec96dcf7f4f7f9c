namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Type of shape docking.
/// </summary>
public enum ShapeDocking
{
    /// <summary>
    /// Undefined state.
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Specifies that the line is docked on the center line.
    /// </summary>
    CenterLine,

    /// <summary>
    /// Specifies that the line is docked on the left border.
    /// </summary>
    LeftBorder,

    /// <summary>
    /// Specifies that the line is docked on the right border.
    /// </summary>
    RightBorder,

    /// <summary>
    /// Specifies that the line is docked on the start of fabric pipe
    /// </summary>
    StartOfLine,

    /// <summary>
    /// Specifies that the line is docked on the end of fabric Pipe
    /// </summary>
    EndOfLine,

    /// <summary>
    /// Specifies that the line docked on the linger ring of circular machine.
    /// </summary>
    Grasper
}
