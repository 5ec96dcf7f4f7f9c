namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Type of ribbing.
/// </summary>
public enum RibType
{
    /// <summary>
    /// No ribbing available.
    /// </summary>
    RibNone,

    /// <summary>
    /// A ribbing of 2 kwketchets in 1 continuous needles for today's Ribbing.
    /// </summary>
    Rib2x1,

    /// <summary>
    /// A ribbing of 1 kwketchets in 2 continuous needles for J-Ribbing.
    /// </summary>
    Rib1x2,

    /// <summary>
    /// A ribbing of 2 kwketch in 2 continuous needles for 2x2 Ribbing.
    /// </summary>
    Rib2x2,

    /// <summary>
    /// A ribbing of 3 kwketchets in 1 continuous needle for Ribbing.
    /// </summary>
    Rib3x1,

    /// <summary>
    /// A ribbing of 1 kwketche in 3 continuous needles for J-Ribbing.
    /// </summary>
    Rib1x3,

    /// <summary>
    /// A ribbing of 3 kwketch in 2 continuous needles for 3x2 Ribbing.
    /// </summary>
    Rib3x2,

    /// <summary>
    /// A ribbing of 2 kwketch in 3 continuous needles for 2x3 Ribbing.
    /// </summary>
    Rib2x3,

    /// <summary>
    /// A ribbing of 3 kwketch in 3 continuous needles for 3×3 Ribbing.
    /// </summary>
    Rib3x3

}
