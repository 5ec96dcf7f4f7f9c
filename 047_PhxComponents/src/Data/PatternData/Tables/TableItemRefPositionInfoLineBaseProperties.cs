namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Line position properties, valued 0 to 6; AbsolutePositionInStitches also appears in the
  /// internal base position list.
  /// </summary>
  public enum TableItemRefPositionInfoLineBaseProperties
  {
    /// <summary>Geometric position of line part</summary>
    IsStartGeometry,
    DeviationPositionInStitches,
    EffectiveCurveLengthInCm,
    IsMonitoringDistanceExceed,
    ErrorState,
    TargetPositionInStitches,
    AbsolutePositionInStitches,
  }
}
