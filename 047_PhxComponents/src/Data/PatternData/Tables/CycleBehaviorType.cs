/*
 * Cycle behavior of rows, with Empty as the zero default.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum CycleBehaviorType
{
    Empty,
    RowHeightCycle,
    RowSwitchableCycle,
    RowIndividualSwitchableRow,
    RowAlternativleySwitchableRow,
    RowEndlessLoop,
}
