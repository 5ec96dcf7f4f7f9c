namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataShapeLineKeyRight"/>.
/// </summary>
public interface INeedleDataShapeLineKeyRightRw : INeedleDataBaseRw<Key16>
{
}
