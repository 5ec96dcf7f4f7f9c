namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="ShapeElementData"/>.
/// </summary>
public enum ShapeElementFillOptionsRefProperties
{
    /// <summary>
    /// Gets/Sets 'BorderBehaviour'
    /// </summary>
    BorderBehaviour,

    /// <summary>
    /// Gets/Sets 'BorderColorKey'.
    /// </summary>
    BorderColorKey,

    /// <summary>
    /// Gets/Sets 'BorderElement'
    /// </summary>
    BorderElement,

    /// <summary>
    /// Gets/Sets 'BorderHeightBottom'
    /// </summary>
    BorderHeightBottom,

    /// <summary>
    /// Gets/Sets 'BorderHeightTop'
    /// </summary>
    BorderHeightTop,

    /// <summary>
    /// Gets/Sets 'BorderWidthLeft'
    /// </summary>
    BorderWidthLeft,

    /// <summary>
    /// Gets/Sets 'BorderWidthRight'
    /// </summary>
    BorderWidthRight,

    /// <summary>
    /// Gets/Sets 'FillColorKey'.
    /// </summary>
    FillColorKey,

    /// <summary>
    /// Gets/Sets 'FillDistanceStitchesX'
    /// </summary>
    FillDistanceStitchesX,

    /// <summary>
    /// Gets/Sets 'FillDistanceStitchesY'
    /// </summary>
    FillDistanceStitchesY,

    /// <summary>
    /// Gets/Sets 'FillPatternElement'
    /// </summary>
    FillPatternElement,

    /// <summary>
    /// Gets/Sets 'FillEdgingType'
    /// </summary>
    FillEdgingType,

    /// <summary>
    /// Gets/Sets 'FillElement'
    /// </summary>
    FillElement,

    /// <summary>
    /// Gets/Sets 'FillKind'.
    /// </summary>
    FillKind,

    /// <summary>
    /// Gets/Sets 'FillReferenceStartPosition'.
    /// </summary>
    FillReferenceStartPosition,

    /// <summary>
    /// Gets/Sets 'IsJacquardForYarnCalculation'.
    /// </summary>
    IsJacquardForYarnCalculation
}
