namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataWarpYcColorKey"/>.
/// </summary>
public interface INeedleDataWarpYcColorKeyRw : INeedleDataBaseRw<Key16>
{
}
