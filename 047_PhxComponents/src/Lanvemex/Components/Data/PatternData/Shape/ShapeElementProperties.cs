namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="ShapeElementData"/>.
/// </summary>
public enum ShapeElementProperties
{
    /// <summary>
    /// Gets/Sets the <see cref="ShapeLinesRef"/>.
    /// </summary>
    ShapeLinesRef,

    /// <summary>
    /// Gets/Sets 'ShapeLines'.
    /// </summary>
    ShapeLineKeys,

    /// <summary>
    /// Gets/Sets 'Key'
    /// </summary>
    Key,

    /// <summary>
    /// Gets/Sets 'ShapeElementType'
    /// </summary>
    ShapeElementType,

    /// <summary>
    /// Gets/Sets 'IsClockwiseTurningForLeftLines'
    /// </summary>
    IsClockwiseTurningForLeftLines,

    /// <summary>
    /// Gets/Sets 'IsClockwiseTurningForRightLines'
    /// </summary>
    IsClockwiseTurningForRightLines,

    /// <summary>
    /// Gets/Sets 'GeometryMirrorType'
    /// </summary>
    GeometryMirrorType,

    /// <summary>
    /// gets/Sets' AttributesMirrorMode'.
    /// </summary>
    AttributesMirrorType,

    /// <summary>
    /// Gets/Sets 'ShapeRasterType'
    /// </summary>
    ShapeRasterType,

    /// <summary>
    /// Gets/Sets 'LineMirrorDirection'
    /// </summary>
    LineMirrorDirection,

    /// <summary>
    /// Gets/Sets 'StepWidthNarrowing'
    /// </summary>
    StepWidthNarrowing,

    /// <summary>
    /// Gets/Sets 'StepWidthWidening'
    /// </summary>
    StepWidthWidening,

    /// <summary>
    /// Gets/Sets 'IsStepHeightEvenNarrowing'
    /// </summary>
    IsStepHeightEvenNarrowing,

    /// <summary>
    /// Gets/Sets 'IsStepHeightEvenWidening'
    /// </summary>
    IsStepHeightEvenWidening,

    /// <summary>
    /// Gets/Sets 'IsCurveBindOffAllowed'.
    /// </summary>
    IsCurveBindOffAllowed,

    /// <summary>
    /// Gets/Sets 'MinStepHeightNarrowing'
    /// </summary>
    MinStepHeightNarrowing,

    /// <summary>
    /// Gets/Sets 'MinStepHeightWidening'
    /// </summary>
    MinStepHeightWidening,

    /// <summary>
    /// Gets/Sets 'RibWidth'
    /// </summary>
    RibWidth,

    /// <summary>
    /// Gets/Sets 'ZIndex'
    /// </summary>
    ZIndex,

    /// <summary>
    /// Gets/Sets 'ZIndexFadeOut'.
    /// </summary>
    ZIndexFadeOut,

    /// <summary>
    /// Gets/Sets 'IsRasteringEnabled'.
    /// </summary>
    IsRasteringEnabled,

    /// <summary>
    /// Gets/Sets 'isStartHeightSteppingCalculation'
    /// </summary>
    StartHeightSteppingCalculation,

    /// <summary>
    /// Gets/Sets 'StartRowHeightFactor'
    /// </summary>
    StartRowHeightFactor,

    /// <summary>
    /// Gets/Sets 'StartRowHeightFactorOffset'
    /// </summary>
    StartRowHeightFactorOffset,

    /// <summary>
    /// Gets/Sets 'OriginGradingPointKey'
    /// </summary>
    OriginGradingPointKey,

    /// <summary>
    /// Gets/Sets 'IsVisible'.
    /// </summary>
    IsVisible,

    /// <summary>
    /// Gets/Sets 'IsLocked'.
    /// </summary>
    IsLocked,

    /// <summary>
    /// Gets/Sets 'Name'.
    /// </summary>
    Name
}
