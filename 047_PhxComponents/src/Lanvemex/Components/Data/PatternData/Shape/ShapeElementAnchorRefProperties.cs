namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="ShapeElementAnchorRef"/>.
/// </summary>
public enum ShapeElementAnchorRefProperties
{
    /// <summary>
    /// Gets/Sets 'PositionElement'
    /// </summary>
    PositionElement,

    /// <summary>
    /// Gets/Sets 'PositionElement'
    /// </summary>
    PositionElementAbsolutStitches,

    /// <summary>
    /// Gets/Sets 'HorizontalGradingPointKeyOfBaseElement'.
    /// </summary>
    HorizontalGradingPointKeyOfBaseElement,

    /// <summary>
    /// Gets/Sets 'HorizontalGradingPointKey'
    /// </summary>
    HorizontalGradingPointKey,

    /// <summary>
    /// Gets/Sets 'HorizontalOffset'.
    /// </summary>
    HorizontalOffsetInStitches,

    /// <summary>
    /// Gets/Sets 'VerticalGradingPointKeyOfBaseElement'.
    /// </summary>
    VerticalGradingPointKeyOfBaseElement,

    /// <summary>
    /// Gets/Sets 'VerticalGradingPointKey'
    /// </summary>
    VerticalGradingPointKey,

    /// <summary>
    /// Gets/Sets 'VerticalOffset'.
    /// </summary>
    VerticalOffsetInStitches
}
