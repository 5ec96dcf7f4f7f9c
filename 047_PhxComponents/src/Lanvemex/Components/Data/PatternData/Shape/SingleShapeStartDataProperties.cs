namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of <see cref="ISingleShapeStartData"/>.
/// </summary>
public enum SingleShapeStartDataProperties
{
    /// <summary>
    /// Gets/Sets the 'Rs1'.
    /// </summary>
    Rs1,

    /// <summary>
    /// Gets/Sets the offset of stitches for start in grading view.
    /// </summary>
    OffsetStitchesForStartInGradingView
}
