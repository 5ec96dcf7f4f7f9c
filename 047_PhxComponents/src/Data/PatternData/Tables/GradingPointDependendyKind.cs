/*
 * Kind of grading point dependency: mirror, axis or position.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum GradingPointDependendyKind
{
    Mirror,
    Axis,
    Position,
}
