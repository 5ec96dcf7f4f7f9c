namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataRangeMarks"/>.
/// </summary>
public interface INeedleDataRangeMarksRw : INeedleDataBaseRw<NeedleRangeMark>
{
}
