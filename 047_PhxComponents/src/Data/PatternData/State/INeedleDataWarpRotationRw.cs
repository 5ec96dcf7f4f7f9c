namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataWarpRotation"/>.
/// </summary>
public interface INeedleDataWarpRotationRw : INeedleDataBaseRw<WarpRotationKind>
{
}
