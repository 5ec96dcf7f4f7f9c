namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

/// <summary>
///     Selects a subset of ShapeLines for a given ShapeLinePoint.
///     It considers a drawing with the 0/0 coordinate at the
///     lower left corner and the Y-axis going from bottom to top.
/// </summary>
public enum LineSideFilter
{
    /// <summary>
    /// NoneSide selects no lines, and LeftAndRightSides selects both sides of the point.
    /// </summary>
    NoneSide,
    LeftSide,
    RightSide,
    LeftAndRightSides
}
