namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Location of optimized point for X/Y-Point calculation of a BindOff.
/// </summary>
public enum LineLocation
{
    /// <summary>
    /// Left half.
    /// </summary>
    LeftHalf,

    /// <summary>
    /// Right half.
    /// </summary>
    RightHalf
}
