namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies side, to which a shape or shape part is anchored.
/// </summary>
[M1PlusImport]
public enum ShapeSideAnchor
{
    /// <summary>
    /// Specifies that a shape or shape part is anchored at the left top.
    /// </summary>
    LeftTop,

    /// <summary>
    /// Specifies that a shape or shape part is anchored at the right top.
    /// </summary>
    RightTop,

    /// <summary>
    /// Specifies that a shape or shape part is anchored at the left bottom.
    /// </summary>
    LeftBottom,

    /// <summary>
    /// Specifies that a shape or shape part is anchored at the right bottom.
    /// </summary>
    RightBottom
}
