namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataSystemModificationFront"/>.
/// </summary>
public interface INeedleDataSystemModificationFrontRw : INeedleDataBaseRw<SystemModificationKind>
{
}
