/*
 * Extends position info for line items with a start-geometry flag, a deviation and a target in
 * stitches, an effective curve length in cm, a monitoring-distance flag and an error state.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefPositionInfoLineBase : ITableItemRefPositionInfoBase {
  bool IsStartGeometry { get; set; }

  Position<int> DeviationPositionInStitches { get; set; }
  double EffectiveCurveLengthInCm { get; set; }
  bool IsMonitoringDistanceExceed { get; set; }
  ShapeLineErrorState ErrorState { get; set; }

  Position<int> TargetPositionInStitches { get; set; }
}
