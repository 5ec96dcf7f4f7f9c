namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="SingleShapeData"/>.
/// </summary>
public enum SingleShapeProperties
{
    /// <summary>
    /// Gets/Sets the sort index for with <see cref="SingleShapeData"/>.
    /// </summary>
    SortIndex,

    /// <summary>
    /// Gets/Sets the reference of <see cref="SingleShapeData"/> fabric piece.
    /// </summary>
    FabricPieceKey,

    /// <summary>
    /// Gets/Sets the 'ShapeInputType'.
    /// </summary>
    ShapeInputType,

    /// <summary>
    /// Gets/Sets the 'ShapeInputUnit'.
    /// </summary>
    ShapeInputUnit,

    /// <summary>
    /// Gets/Sets the 'SteppingLogic'.
    /// </summary>
    SteppingLogic,

    /// <summary>
    /// Gets/Sets the 'StitchDensityX'.
    /// </summary>
    StitchDensityX,

    /// <summary>
    /// Gets/Sets the 'StitchDensityY'.
    /// </summary>
    StitchDensityY,

    /// <summary>
    /// Gets/Sets the 'StitchDensityTo'.
    /// </summary>
    StitchDensityTo,

    /// <summary>
    /// Gets/Sets the 'UnevenNumberedWidth'.
    /// </summary>
    UnevenNumberedWidth,

    /// <summary>
    /// Gets/Sets the 'FillKnittingElementOrNeedleAction'.
    /// </summary>
    FillKnittingElementOrNeedleAction,

    /// <summary>
    /// Gets/Sets the 'FillColor'.
    /// </summary>
    FillColorKey,

    /// <summary>
    /// Gets/Sets the width of the knitting area.
    /// </summary>
    Width,

    /// <summary>
    /// Gets/Sets the height of the knitting area.
    /// </summary>
    Height,

    /// <summary>
    /// Gets/Sets the 'BaseShapeElement'.
    /// </summary>
    BaseShapeElement,

    /// <summary>
    /// Gets/Sets the 'Key'.
    /// </summary>
    Key,

    /// <summary>
    /// Gets/Sets the 'FillPatternElement'.
    /// </summary>
    FillPatternElement
}
