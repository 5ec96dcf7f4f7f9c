namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataNeedleAllocationRear"/>.
/// </summary>
public interface INeedleDataNeedleAllocationRearRw : INeedleDataBaseRw<NeedleAllocationId>
{
}
