namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataNeedleActionRear"/>.
/// </summary>
public interface INeedleDataNeedleActionRearRw : INeedleDataNeedleActionRw
{
}
