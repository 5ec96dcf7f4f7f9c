/*
 * Internal position info property names: a grading point key, absolute and target positions in cm
 * or stitches, per-axis flags for fixed and moved positions, and a group position in percent.
 */
namespace Phx.Components.Data.PatternData.Tables
{
  internal enum TableItemRefPositionInfoBaseProperties
  {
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
  }
}
