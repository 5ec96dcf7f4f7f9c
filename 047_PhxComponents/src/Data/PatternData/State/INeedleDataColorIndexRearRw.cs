namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataColorIndexRear"/>.
/// </summary>
public interface INeedleDataColorIndexRearRw : INeedleDataColorIndexRw
{
}
