namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataNeedleActionFront"/>.
/// </summary>
public interface INeedleDataNeedleActionFrontRw : INeedleDataNeedleActionRw
{
}
