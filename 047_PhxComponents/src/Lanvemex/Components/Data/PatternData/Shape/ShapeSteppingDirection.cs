namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines the direction the single-shape narrowings should be created. They can be created to the left side
/// or to the right side.
/// </summary>
[M1PlusImport]
public enum ShapeSteppingDirection
{
    /// <summary>
    /// System should decide it Automatically to which direction the narrowings shall be created.
    /// </summary>
    Automatic,

    /// <summary>
    /// The narrowings shall be created from the most right-hand side of the single shape.
    /// </summary>
    ToLeft,

    /// <summary>
    /// The narrowings shall be created from the most left-hand side of the single shape.
    /// </summary>
    ToRight,
}
