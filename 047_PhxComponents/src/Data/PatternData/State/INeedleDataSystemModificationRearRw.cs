namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSystemModificationRear"/>.
/// </summary>
public interface INeedleDataSystemModificationRearRw : INeedleDataBaseRw<SystemModificationKind>
{
}
