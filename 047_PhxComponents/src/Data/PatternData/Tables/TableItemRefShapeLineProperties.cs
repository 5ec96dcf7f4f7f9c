namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a shape line table item in one flat list. Identity members come first, then
  /// the position info names and the line position names. After those come line size, stepping and
  /// curve settings, sub line and main line flags, stitch density and stitch length border keys,
  /// and narrowing, widening and multi-step settings. All values are implicit, so inserting a
  /// member shifts every later one.
  /// </summary>
  public enum TableItemRefShapeLineProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    /// <summary>
    /// From here through GroupPositionInPercentage the names keep the internal base position order,
    /// at values 3 to 15.
    /// </summary>
    GradingPointKey,
    AbsolutePositionInCm,
    AbsolutePositionInternalInCm,
    LastAbsolutePositionInCm,
    TargetPositionInCm,
    AbsolutePositionInStitches,
    IsAbsolutePositionXFixedAllSizes,
    IsAbsolutePositionYFixedAllSizes,
    IsAbsolutePositionXMovedInternal,
    IsAbsolutePositionYMovedInternal,
    IsAbsolutePositionXFixedForGroupMove,
    IsAbsolutePositionYFixedForGroupMove,
    GroupPositionInPercentage,
    /// <summary>
    /// The line position names follow in their base order, except AbsolutePositionInStitches, which
    /// already sits at value 8 above.
    /// </summary>
    IsStartGeometry,
    DeviationPositionInStitches,
    EffectiveCurveLengthInCm,
    IsMonitoringDistanceExceed,
    ErrorState,
    TargetPositionInStitches,
    /// <summary>
    /// ItemColor comes after both position blocks, at value 22, rather than right after the
    /// identity members as in most other table items.
    /// </summary>
    ItemColor,
    BindOffKnittingElement,
    LineHandKnittingXInStitches,
    LineHandKnittingYInCourses,
    LineSizeXInCm,
    LineSizeYInCm,
    LineSteppingXInStitches,
    LineSteppingYInStitches,
    LineSizeXInStitches,
    LineSizeYInStitches,
    ShapeCurveTypeForMainLine,
    SteppingFactor,
    SteppingFactorHandKnitting,
    CurveParameterForMainLine,
    GroupFactor,
    GroupFactorId,
    GoreDataForMainLine,
    IsSteppingFactorFixedForSubLine,
    IsGoreKnitting,
    IsEndRowCompensationRow,
    IsHandKnittingSuppressFirstYForSubLine,
    IsHandKnittingSubstitutionRowForSubLine,
    IsHorizontalAlwaysToOriginForMainLine,
    IsInsertedByBindOffForSubLine,
    IsDynamicLineFunction,
    IsStartForMainLine,
    IsStitchDensityTransitionForSubLine,
    IsRowForOddNumberedWidthForMainLine,
    IsVerticalAlwaysToOriginForMainLine,
    LineLocationForMainLine,
    ShapeLineFunctionType,
    LineSteppingRemainingXInStitches,
    LineSteppingRemainingYInStitches,
    ShapeLineMirroredKey,
    ShapeMarkKeys,
    StitchDensityKey,
    StitchLengthBorderWidthFront,
    StitchLengthBorderWidthRear,
    StitchLengthBorderKeyFront,
    StitchLengthBorderKeyRear,
    FadeOut,
    Narrowing,
    Widening,
    SteppingPreset,
    MultiStepNarrowing,
    MultiStepWidening,
    MultiStepNarrowingForCalculation,
    MultiStepWideningForCalculation,
    IsMultiStep,
    IsCompletionLine,
    Description,
  }
}
