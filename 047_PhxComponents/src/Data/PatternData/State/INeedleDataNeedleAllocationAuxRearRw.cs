namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataNeedleAllocationAuxRear"/>.
/// </summary>
public interface INeedleDataNeedleAllocationAuxRearRw : INeedleDataBaseRw<NeedleAllocationId>
{
}
