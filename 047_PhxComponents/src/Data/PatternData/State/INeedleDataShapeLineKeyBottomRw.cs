namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataShapeLineKeyBottom"/>.
/// </summary>
public interface INeedleDataShapeLineKeyBottomRw : INeedleDataBaseRw<Key16>
{
}
