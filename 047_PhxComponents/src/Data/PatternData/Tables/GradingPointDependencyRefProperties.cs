/*
 * Names a grading point dependency reference property; the Kind members hold the points that
 * belong to each dependency kind.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum GradingPointDependencyRefProperties
{
    Kind,
    Orientation,
    KindMirrorGradingPointMirrored,
    KindMirrorGradingPointAxis,
    KindAxisGradingPoint1,
    KindAxisGradingPoint2,
    KindPositionGradingPoint,
}
