namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataShapeLineKeyTop"/>.
/// </summary>
public interface INeedleDataShapeLineKeyTopRw : INeedleDataBaseRw<Key16>
{
}
