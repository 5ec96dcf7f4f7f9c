/*
 * The axis a grading point dependency acts on: horizontal, vertical or both.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum GradingPointDependencyOrientation
{
    OnHorizontalAxis,
    OnVerticalAxis,
    OnBothAxis,
}
