namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataNeedleAllocationFront"/>.
/// </summary>
public interface INeedleDataNeedleAllocationFrontRw : INeedleDataBaseRw<NeedleAllocationId>
{
}
