/*
 * Names the IConcreteDimensioningData property that its Changed event reports.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum ConcreteDimensioningDataProperties
{
    Factor,
    StartGradingPointKey,
    EndGradingPointKey,
    Offset,
    IsMasterDimension,
}
