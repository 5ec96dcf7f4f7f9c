namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataNeedleAllocationAuxFront"/>.
/// </summary>
public interface INeedleDataNeedleAllocationAuxFrontRw : INeedleDataBaseRw<NeedleAllocationId>
{
}
