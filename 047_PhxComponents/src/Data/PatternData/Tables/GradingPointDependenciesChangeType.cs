/*
 * Tells whether a grading point dependency was added or removed.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum GradingPointDependenciesChangeType
{
    Added,
    Removed,
}
