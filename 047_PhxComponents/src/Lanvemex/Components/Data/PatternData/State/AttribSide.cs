namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// A stitch is among others on a LeaveSide (left or right).
/// </summary>
public enum AttribSide
{
    /// <summary>
    /// Minus one marks an unknown side so that zero can stay LeftSide.
    /// </summary>
    Undefined = -1,
    LeftSide = 0,
    RightSide = 1,
    /// <summary>
    /// BothSides is a plain value and not a flag combination of left and right.
    /// </summary>
    BothSides = 2
}
