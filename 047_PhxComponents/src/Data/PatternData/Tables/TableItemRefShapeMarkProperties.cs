namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a shape mark table item. Identity members come first, then the position info
  /// names and the two mark position names. Then come the placement on a shape line, the content
  /// and element kinds, alignment, offsets in units and stitches, z-order, mirroring and name.
  /// </summary>
  public enum TableItemRefShapeMarkProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    GradingPointKey,
    AbsolutePositionInCm,
    AbsolutePositionInternalInCm,
    LastAbsolutePositionInCm,
    TargetPositionInCm,
    IsAbsolutePositionXFixedAllSizes,
    IsAbsolutePositionYFixedAllSizes,
    IsAbsolutePositionXMovedInternal,
    IsAbsolutePositionYMovedInternal,
    IsAbsolutePositionXFixedForGroupMove,
    IsAbsolutePositionYFixedForGroupMove,
    GroupPositionInPercentage,
    OriginPointAllSizes,
    IsPatternElementJacquardForYarnCalculation,
    /// <summary>
    /// Here AbsolutePositionInStitches sits at value 17, after the mark names, while the base
    /// position list puts it before the fixed and moved flags.
    /// </summary>
    AbsolutePositionInStitches,
    ShapeMarkKind,
    PositionAtShapeLine,
    MarkContentKind,
    KnittingElement,
    PatternElement,
    Alignment,
    OffsetInUnitAtShapeLine,
    OffsetInStitchesAtShapeLine,
    ZIndex,
    MirrorKind,
    Name,
  }
}
