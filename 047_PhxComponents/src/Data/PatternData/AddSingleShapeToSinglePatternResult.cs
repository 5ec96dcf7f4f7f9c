namespace Phx.Components.Data.PatternData;

/// <summary>
/// The result of the 'Add single shape to single pattern' method
/// </summary>
public enum AddSingleShapeToSinglePatternResult
{
    /// <summary> The shape was successfully added. </summary>
    Success = 0,

    /// <summary> The shape was successfully added, but colors have only changed once </summary>
    OnlyOnce = 1,

    /// <summary> An error occurred. </summary>
    Internal = 2,

    /// <summary> The shape was successfully added, but the shape was rasterized before. </summary>
    DifferentKnittingTechnology = 3,

    /// <summary> Rasterizing the shape failed. </summary>
    RasterizeFailed = 4,

    /// <summary> The conversion shape to raster form failed. </summary>
    ShapeToRasterFormFailed = 5,

    /// <summary> The canceled resize changes the state data. </summary>
    ResizePatternCanceled = 6,

    /// <summary> The canceled resize/doubling changes the state data. </summary>
    ResizePatternDoublingCanceled = 7,

    /// <summary>
    /// The values are explicit and run from 0 to 10, so stored results stay stable. Keep new values
    /// unique.
    /// </summary>
    StartWithAlternativeEndColumnsInPattern = 8,

    /// <summary> The shape was successfully added, but the start in pattern is modified, before it was changed manually. </summary>
    ModifiedStartInPattern = 9,

    /// <summary>
    /// This is the highest value. A new result needs a number not yet used.
    /// </summary>
    FailedBecauseRasterForm = 10
}
